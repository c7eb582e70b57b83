/*
 * Battle tutorial step that starts once the player's battle team reports it can perform a focus
 * attack.
 */
using RenraVio.Battle;
using RenraVio.Battle.UI;
using UnityEngine;

namespace RenraVio.UI {
    public class Focus1TutorialLogic : BattleTutorialLogic {

        public override bool CheckStartTrigger() {
            return BattleManager.I.PlayerBattleTeam.CanPerformFocusAttack();
        }
    }
}

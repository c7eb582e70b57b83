/*
 * Battle tutorial step that starts once the battle is in its Play phase; while no battle manager
 * exists it returns false.
 */
using RenraVio.Battle;
using UnityEngine;

namespace RenraVio.UI {
    public class BattleStartTutorialLogic : BattleTutorialLogic {
        public override bool CheckStartTrigger()
        {
            if (BattleManager.I == null)
                return false;

            return BattleManager.I.IsPhase(BattleManager.BattlePhase.Play);
        }
    }
}

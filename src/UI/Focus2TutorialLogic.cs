/*
 * Battle tutorial step for the battle avatar at a set index: entering forces that avatar's unit to
 * have elemental power for a strong attack and listens to its action requests, and the step ends
 * once an elemental attack is requested.
 */
using RenraVio.Battle;
using RenraVio.Battle.UI;
using UnityEngine;

namespace RenraVio.UI {
    public class Focus2TutorialLogic : BattleTutorialLogic {
        public int unitAvatar;
        UIUnitBattleAvatar BattleAvatar {
            get {
                return BattleManagerView.I.uiBattlePanel.unitBattleAvatars[unitAvatar];
            }
        }

        bool performed;

        /// <summary>
        /// Consumes the attack: reports true once and clears the flag, so later checks report false
        /// until another elemental attack.
        /// </summary>
        public override bool CheckEndTrigger()
        {
            var ret = performed;
            if (ret)
                performed = false;
            return ret;
        }

        public override void CustomEnterLogic()
        {
            base.CustomEnterLogic();

            BattleAvatar.BattleUnit.ForceElementalPowerForStrongAttack();
            BattleAvatar.BattleUnit.onActionRequest += HandleActionRequest;
        }

        public override void CustomExitLogic()
        {
            base.CustomExitLogic();
            // The avatar is looked up again by index, so it must still resolve to the unit that
            // was subscribed on enter.
            BattleAvatar.BattleUnit.onActionRequest -= HandleActionRequest;
        }

        void HandleActionRequest(BattleUnit unit,BattleActionType actionType)
        {
            if (actionType == BattleActionType.ElementalAttack)
                performed = true;
        }

    }
}

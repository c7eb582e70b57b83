/*
 * Battle tutorial step for the player unit in a set slot: it starts when that unit can perform a
 * strong elemental attack and ends once the unit requests an elemental attack.
 */
using RenraVio.Battle;
using RenraVio.Battle.UI;
using UnityEngine;

namespace RenraVio.UI {
    public class StrongPowerTutorialLogic : BattleTutorialLogic {
        public int unitSlot;
        /// <summary>
        /// Read afresh on each access, so enter and exit act on whichever unit holds the slot at
        /// that moment.
        /// </summary>
        BattleUnit Unit {
            get {
                return BattleManager.I.PlayerBattleTeam.GetUnitAtSlot(unitSlot);                
            }
        }

        bool performed;

        public override bool CheckStartTrigger() {
            return Unit.CanPerformElementalAttack(ElementalAttackType.Strong);
        }

        /// <summary>
        /// Reports true once after an attack request and clears the flag, so each request ends only
        /// one check.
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
            Unit.onActionRequest += HandleActionRequest;
        }

        public override void CustomExitLogic()
        {
            base.CustomExitLogic();
            Unit.onActionRequest -= HandleActionRequest;
        }

        /// <summary>
        /// Any elemental attack request sets the flag; the attack type is not checked here.
        /// </summary>
        void HandleActionRequest(BattleUnit unit, BattleActionType actionType) {
            if (actionType == BattleActionType.ElementalAttack)
                performed = true;
        }

    }
}

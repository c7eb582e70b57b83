/*
 * Tutorial step that starts when the battle reaches its End phase and returns false while no
 * battle manager exists. Entering sets both exit-wait flags on the battle flow manager, and
 * exiting clears both.
 */
using RenraVio.Battle;
using UnityEngine;

namespace RenraVio.UI {
    public class End1BattleTutorialLogic : CustomTutorialLogic {
        public override bool CheckStartTrigger()
        {
            if (BattleManager.I == null)
                return false;

            return BattleManager.I.IsPhase(BattleManager.BattlePhase.End);
        }

        public override void CustomEnterLogic()
        {
            base.CustomEnterLogic();
            // The flags are cleared again only by exiting this step, or the second one by
            // End2BattleTutorialLogic.
            BattleFlowManager.I.isWaitingBeforeExiting1 = true;
            BattleFlowManager.I.isWaitingBeforeExiting2 = true;
        }
        public override void CustomExitLogic()
        {
            base.CustomExitLogic();
            BattleFlowManager.I.isWaitingBeforeExiting1 = false;
            BattleFlowManager.I.isWaitingBeforeExiting2 = false;
        }
    }
}

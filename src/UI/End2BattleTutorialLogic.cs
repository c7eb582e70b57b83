/*
 * Tutorial step whose exit clears only the second exit-wait flag; its triggers keep the default of
 * true.
 */
using RenraVio.Battle;
using UnityEngine;

namespace RenraVio.UI {
    public class End2BattleTutorialLogic : CustomTutorialLogic {
        public override void CustomExitLogic() {
            base.CustomExitLogic();
            BattleFlowManager.I.isWaitingBeforeExiting2 = false;
        }
    }
}

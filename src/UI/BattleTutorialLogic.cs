/*
 * Base for battle tutorial steps: entering pauses the battle and exiting resumes it, so overrides
 * must call base to keep the pause paired.
 */
using RenraVio.Battle;
using UnityEngine;

namespace RenraVio.UI {
    public class BattleTutorialLogic : CustomTutorialLogic {
        public override void CustomEnterLogic()
        {
            BattleManager.I.TutorialPauseAction();
        }

        public override void CustomExitLogic()
        {
            BattleManager.I.TutorialResumeAction();
        }
    }
}

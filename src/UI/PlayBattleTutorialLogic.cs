/*
 * Button-driven tutorial step that also hides the tutorial panel when it exits, after the base
 * removes its button handler.
 */
using RenraVio.Battle;
using RenraVio.UI;
using UnityEngine;

namespace RenraVio.UI
{
    public class PlayBattleTutorialLogic : ReactToButtonTutorialLogic
    {
        public override void CustomExitLogic()
        {
            base.CustomExitLogic();
            TutorialController.I.tutorialPanel.gameObject.SetActive(false);
        }
    }
}

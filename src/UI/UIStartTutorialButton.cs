/*
 * Button that asks for confirmation and, on yes, starts the profile's tutorial, sets a tutorial
 * match type without sending it, opens the pre-match menu and triggers the assigned tutorial
 * group; no does nothing.
 */
using RenraVio.Battle;
using UnityEngine.UI;

namespace RenraVio.UI
{
    public class UIStartTutorialButton : UIButton
    {
        public TutorialGroup startTutorialGroup;

        protected override void OnTrigger()
        {
            UISession.I.ShowUserConfirmation("UI_confirm_tutorial_title", "UI_confirm_tutorial_message", delegate () {
                DataManager.I.profileManager.StartTutorial();
                DataManager.I.matchManager.SetMatchType(MatchType.Tutorial, false);
                UIManager.I.ShowMenu(UIMenuType.PreMatch, false);
                startTutorialGroup.Trigger();
            }, delegate () {
                
             });
        }
    }
}

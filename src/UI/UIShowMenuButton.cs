/*
 * Button that opens its chosen menu with two detours. A guest opening the unlock screen is asked
 * to confirm and is sent to the login screen on yes, and nothing happens on no. With battles
 * disabled in config, the battle, challenge and pre-match screens open the coming-soon menu
 * instead.
 */
using RenraVio.Battle;
using UnityEngine;

namespace RenraVio.UI {
    public class UIShowMenuButton : UIButton {
        public UIMenuType menuType;

        protected override void OnTrigger()
        {
            if (DataManager.I.profileManager.IsGuest && menuType == UIMenuType.UnlockScreen) {
                UISession.I.ShowUserConfirmation("UI_login_unlock_guest_title", "UI_login_unlock_guest_message", delegate () {

                    UIManager.I.ShowMenu(UIMenuType.LoginScreen, false);
                }, delegate () {

                });
            } else
                if (ConfigManager.I.appConfig.disableBattle && (menuType == UIMenuType.BattleScreen || menuType == UIMenuType.ChallengeScreen || menuType == UIMenuType.PreMatch)) {
                UIManager.I.ShowMenu(UIMenuType.ComingSoon, false);
            } else {
                UIManager.I.ShowMenu(menuType, false);                
            }
        }
    }
}

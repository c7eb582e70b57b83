using UnityEngine;
using UnityEngine.UI;
using RenraVio.Battle;
using SmartLocalization;

namespace RenraVio.UI
{
    /// <summary>
    /// Used to login with Selmebex branded account, or to logout of it
    /// </summary>
    public class UILoginButton : UIButton
    {
        /// <summary>
        /// Label whose text OnEnable sets to the logout or login string.
        /// </summary>
        public Text textUI;

        /// <summary>
        /// Runs on every enable, so the label follows a login state that changed while the button
        /// was hidden.
        /// </summary>
        public void OnEnable ()
        {
            // determine what kind of button we should have:

            bool isLoggedAsRealUser = Singleton<DataManager>.I.profileManager.IsLoggedAsRealUser;
            textUI.text = isLoggedAsRealUser ? Localization.GetText ("UI_action_logout", true) : Localization.GetText ("UI_action_login", true);
        }

        protected override void OnTrigger ()
        {
            // Read again at click time instead of trusting the label, because the state may have
            // changed since OnEnable.
            bool isLoggedAsRealUser = Singleton<DataManager>.I.profileManager.IsLoggedAsRealUser;

            if (isLoggedAsRealUser)
            {
                // logout

                MonoSingleton<UISession>.I.ShowUserConfirmation ("UI_action_logout", "UI_confirmation_logout_message", () =>
                {
                    // Logout runs only after the user confirms, and the splash screen is shown
                    // after it.
                    Singleton<DataManager>.I.profileManager.Logout ();

                    // go back to splash
                    MonoSingleton<UIManager>.I.ShowMenu (UIMenuType.SplashScreen);
                },
                () =>
                {
                        // cancel
                });
            }
            else
            {
                // selmebex login

                MonoSingleton<UIManager>.I.ShowMenu (UIMenuType.LoginScreen);
            }
        }
    }
}

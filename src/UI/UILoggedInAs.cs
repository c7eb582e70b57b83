/*
 * On each enable, fills a Text with a localized login-status line chosen from the profile
 * manager's logged-in, guest and online flags.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI
{
    public class UILoggedInAs : MonoBehaviour
    {
        public Text textUI;

        public void OnEnable()
        {
            bool isLogged = Singleton<DataManager>.I.profileManager.IsLogged;
            bool isGuest = Singleton<DataManager>.I.profileManager.IsGuest;
            bool isOnline = Singleton<DataManager>.I.profileManager.IsOnline;

            // Being logged in while offline, or online while not logged in, both fall to the
            // offline text; the guest flag only matters when both hold.
            if (isLogged && isOnline)
            {
                if (isGuest)
                {
                    textUI.text = Localization.GetText("UI_settings_loggedinasguest");
                }
                else
                {
                    textUI.text = Localization.GetText("UI_settings_loggedinas");
                    // Puts the username into the parameter placeholder of the localized template
                    // assigned on the previous line.
                    textUI.text = Localization.ReplaceParameter(textUI.text, Singleton<DataManager>.I.profileManager.Username);
                }
            }
            else
            {
                textUI.text = Localization.GetText("UI_settings_loggedinoffline");
            }
        }
    }
}

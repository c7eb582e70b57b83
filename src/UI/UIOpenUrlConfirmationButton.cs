/*
 * Opens a web link only after the player confirms it in a dialog; cancelling does nothing.
 */
using UnityEngine;

namespace RenraVio.UI
{
    /// <summary>
    /// Asks the user for confirmation before opening the url.
    /// </summary>
    public class UIOpenUrlConfirmationButton : UIButton
    {
        public string url = "https://www.toybrand.example/";

        protected override void OnTrigger ()
        {
            MonoSingleton<UISession>.I.ShowUserConfirmation ("UI_link_title", "UI_link_message", () =>
            {
                // The language code goes into the url template at confirmation time, so the page
                // matches the language loaded at that moment.
                var localizedUrl = Localization.ReplaceParameter (url, SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);

                Debug.Log ("Opening URL " + localizedUrl);
                Application.OpenURL (localizedUrl);
            },
            () =>
            {
                // do nothing
            });
        }
    }
}

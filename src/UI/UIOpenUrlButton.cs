using UnityEngine;

namespace RenraVio.UI
{
    public class UIOpenUrlButton : UIButton
    {
        public string url;

        /// <summary>
        /// Opens the inspector url with the loaded culture's language code put in as its parameter.
        /// </summary>
        protected override void OnTrigger ()
        {
            Debug.Log ("Opening URL " + url);

            // The field keeps the template, so each click puts in the language loaded then.
            var localizedUrl = Localization.ReplaceParameter(url, SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);

            Application.OpenURL (localizedUrl);
        }
    }
}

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

            // The replaced url is written back to the field, so later clicks start from the
            // replaced value, not the template.
            url = Localization.ReplaceParameter(url, SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);

            Application.OpenURL (url);
        }
    }
}

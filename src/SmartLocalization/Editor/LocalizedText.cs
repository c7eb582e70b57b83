/*
 * Shows the Localization text for localizedKey on the sibling Text component. Start caches the
 * component and fills it once. Update fills it again each frame while Localization reports a
 * right-to-left language.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization.Editor
{
	[RequireComponent (typeof(Text))]
	public class LocalizedText : MonoBehaviour
	{
		private Text textObject;
		public string localizedKey = "INSERT_KEY_HERE";

		void Start ()
		{
			// RequireComponent ensures this Text exists.
			textObject = GetComponent<Text> ();
			var languageManager = LanguageManager.Instance;

			OnChangeLanguage (languageManager);
		}

		void OnDestroy ()
		{
			if (LanguageManager.HasInstance) {
			}
		}

		private void OnChangeLanguage (LanguageManager languageManager)
		{
			global::Localization.GetTextUI (textObject, this.localizedKey);
		}

        void Update()
        {
            if(global::Localization.NeedsContinuousUpdate) {
                global::Localization.GetTextUI(textObject, this.localizedKey);
            }
        }
	}
}

// Stand-in for the SmartLocalization plug-in: loads one text file per language from
// Resources/Localization/<code> (UTF-8, a label row, then one `key<TAB>value` a line, `\n` for a line break).
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager
    {
        private const string ResourceFolder = "Localization/";

        private static LanguageManager instance;

        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LanguageManager();
                }
                return instance;
            }
        }

        public static bool HasInstance
        {
            get { return instance != null; }
        }

        /// <summary>
        /// The language whose texts are loaded; null until a language has loaded.
        /// </summary>
        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        public bool HasKey(string key)
        {
            return key != null && texts.ContainsKey(key);
        }

        /// <summary>
        /// The text of the key in the loaded language, empty when the file leaves it blank, null when absent.
        /// </summary>
        public string GetTextValue(string key)
        {
            string value;
            return key != null && texts.TryGetValue(key, out value) ? value : null;
        }

        public List<string> GetAllKeys()
        {
            return new List<string>(texts.Keys);
        }

        /// <summary>
        /// Loads the language's file; when there is none, the loaded language stays as it was.
        /// </summary>
        public void ChangeLanguage(string languageCode)
        {
            TextAsset file = string.IsNullOrEmpty(languageCode) ? null : Resources.Load<TextAsset>(ResourceFolder + languageCode);
            if (file == null)
            {
                Debug.LogError("No localization file for language " + languageCode);
                return;
            }
            texts.Clear();
            string[] lines = file.text.TrimStart('\uFEFF').Split('\n');
            // The first line is the label row.
            for (int i = 1; i < lines.Length; i++)
            {
                string line = lines[i].TrimEnd('\r');
                if (line.Length == 0)
                {
                    continue;
                }
                int tab = line.IndexOf('\t');
                string key = tab < 0 ? line : line.Substring(0, tab);
                string value = tab < 0 ? string.Empty : line.Substring(tab + 1).Replace("\\n", "\n");
                texts[key] = value;
            }
            CurrentlyLoadedCulture = new SmartCultureInfo(languageCode);
        }

        public void ChangeLanguage(SmartCultureInfo cultureInfo)
        {
            ChangeLanguage(cultureInfo.languageCode);
        }

        /// <summary>
        /// The device's language when a file exists for it, otherwise null.
        /// </summary>
        public SmartCultureInfo GetDeviceCultureIfSupported()
        {
            string languageCode = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            if (Resources.Load<TextAsset>(ResourceFolder + languageCode) == null)
            {
                return null;
            }
            return new SmartCultureInfo(languageCode);
        }
    }

    public class SmartCultureInfo
    {
        public string languageCode;

        public SmartCultureInfo(string languageCode)
        {
            this.languageCode = languageCode;
        }
    }
}

/*
 * Wraps the SmartLocalization language manager with static helpers that look up text by key, fill
 * Unity UI Text components and prepare right-to-left text for display. Initialise must run first.
 * It switches to English, copies every key's text into a fallback dictionary, then loads the
 * device culture or the configured default. GetText returns the key itself when the key is
 * missing. It uses the English copy for empty values and reshapes right-to-left text through
 * ArabicFixer. PlaceTextOnUI lets Unity's text generator wrap the raw string first, then fixes
 * those line breaks before reshaping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArabicSupport;
using RenraVio;
using SmartLocalization;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.UI;

public class Localization{
    private static LanguageManager languageManager;
    public static bool fallbackToEnglish = true;
    private static Dictionary<string,string> fallbackDictionary = new Dictionary<string, string> ();

    /// <summary>
    /// Fetches the manager before reading IsRTLLanguage, which does not fetch it itself. A true
    /// result means UI text is re-placed every frame.
    /// </summary>
    public static bool NeedsContinuousUpdate{
        get{
            if(languageManager == null) {
                languageManager = LanguageManager.Instance;
            }
            return IsRTLLanguage;
        }
    }

    /// <summary>
    /// Only the culture code "he" is treated as right-to-left.
    /// </summary>
    public static bool IsRTLLanguage{
        get{
             return languageManager.CurrentlyLoadedCulture.languageCode == "he";
        }
    }

    public static bool HasText(string key){
        if(languageManager == null) {
            languageManager = LanguageManager.Instance;
        }
        return languageManager.HasKey(key);
    }

    public static string GetText(string key, bool performArabicFix = true){
        if(languageManager == null) {
            languageManager = LanguageManager.Instance;
        }
        if(!languageManager.HasKey (key)) {
            return key;
        }
        string text = languageManager.GetTextValue(key);
        // The English copy built by Initialise is used only for an empty value in a culture other
        // than English.
        if(string.IsNullOrEmpty(text) && fallbackToEnglish && languageManager.CurrentlyLoadedCulture.languageCode != "en") {
            text = fallbackDictionary[key];
        }
        if(performArabicFix) {
            if(IsRTLLanguage) {
                text = ArabicFixer.Fix(text);
            }
        }
        return text;
    }
    public static void GetTextUI(Text textUI, string key)
    {
        if(languageManager == null) {
            languageManager = LanguageManager.Instance;
        }
        if(!languageManager.HasKey (key)) {
            textUI.text = key;
            return;
        }
        // Reshaping is skipped here because PlaceTextOnUI must measure wrapping on the unreshaped
        // text.
        string text = Localization.GetText(key, false);
        PlaceTextOnUI(textUI, text);
    }

	public static void PlaceTextOnUI (Text textUI, string originalText)
	{
        if(!IsRTLLanguage) {
            textUI.text = originalText;
            return;
        }
        if(string.IsNullOrEmpty(originalText)) {
             textUI.text = string.Empty;
             return;
        }
        textUI.text = originalText;
        var textGen = textUI.cachedTextGenerator;
        // Populate lays the text out at the rect's size so that lines reports where Unity would
        // wrap. For example, lines starting at characters 0, 20 and 41 give the substrings 0–19
        // and 20–40, then the rest from 41.
        textGen.Populate (originalText, textUI.GetGenerationSettings (textUI.rectTransform.rect.size));
        int lineCount = textGen.lineCount;
        if(lineCount <= 1) {
            textUI.text = ArabicFixer.Fix(originalText);
            return;
        }
        string resultText = string.Empty;
        var lines = textGen.lines as List<UILineInfo>;
        for(int i=0;i<lines.Count;i++) {
            if(i < lines.Count - 1){
                int start = lines[i].startCharIdx;
                int length = lines[i + 1].startCharIdx - lines[i].startCharIdx;
                resultText += originalText.Substring(start, length);
                char lastChar = resultText[resultText.Length - 1];
                // A newline is appended only when the piece doesn't already end in one, so
                // existing breaks aren't doubled.
                if(resultText.Length > 0 && lastChar != '\n' && lastChar != '\r'){
                    resultText += '\n';
                }
            }else{
                 resultText += originalText.Substring (lines [i].startCharIdx);
            }
        }
        textUI.text = ArabicFixer.Fix(resultText);
	}

	public static string ReplaceParameter (string text, string param)
	{
		text = text.Replace ("{0}", param);
		// Also replaces the placeholder written with an Arabic-Indic zero digit.
		text = text.Replace ("{٠}", param);
		return text;
	}

    public static string MergeText(params string[] texts)
    {
        if(IsRTLLanguage) {
            // In a right-to-left culture the parts are joined in reverse, so ("a", "b") gives "b
            // a".
            texts = texts.Reverse().ToArray();
        }
        return texts.Aggregate((curr, next) => curr + " " + next);
    }
     
    public static void Initialise(){
        fallbackDictionary.Clear();
        SmartLocalization.LanguageManager.Instance.ChangeLanguage ("en");
        List<string> keys = SmartLocalization.LanguageManager.Instance.GetAllKeys ();
        foreach(string key in keys){
            // GetText runs while English is loaded, so each stored value is the English text,
            // unreshaped.
            fallbackDictionary[key] = GetText(key);
        }
        LoadCurrentLanguage();
    }

    public static void LoadCurrentLanguage() {
        SmartCultureInfo smartCulture = LanguageManager.Instance.GetDeviceCultureIfSupported();
        // forceDefaultLanguage makes the configured default win even over a supported device
        // culture.
        if(smartCulture != null && !ConfigManager.I.appConfig.forceDefaultLanguage){
            LanguageManager.Instance.ChangeLanguage (smartCulture);
        }else{
            SmartLocalization.LanguageManager.Instance.ChangeLanguage (ConfigManager.I.appConfig.defaultLanguage);
        }
    }
}

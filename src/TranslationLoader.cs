using System.Collections.Generic;
using UnityEngine;
using ixreLia.UI;

/// <summary>
/// Languages of the game and loading of their strings. Each language is (name in that language,
/// code, SystemLanguage name); its strings are the TranslationStrings at Resources
/// "Translations/&lt;code&gt;". The first language is the fallback for keys a language lacks.
/// </summary>
public static class TranslationLoader
{
    public static List<System.Tuple<string, string, string>> supportedLanguages = new List<System.Tuple<string, string, string>>() {
        new System.Tuple<string, string, string>("English", "EN", "English"),
        new System.Tuple<string, string, string>("Español", "ES", "Spanish"),
        new System.Tuple<string, string, string>("Deutsch", "DE", "German"),
        new System.Tuple<string, string, string>("Русский", "RU", "Russian"),
        new System.Tuple<string, string, string>("Italiano", "IT", "Italian"),
        new System.Tuple<string, string, string>("Français", "FR", "French"),
        new System.Tuple<string, string, string>("Lietuvių", "LT", "Lithuanian")
    };

    /// <summary>Code of the device's language when supported, else of the first language.</summary>
    public static string systemLanguageCode
    {
        get
        {
            System.Tuple<string, string, string> language = supportedLanguages.Find(l => l.Item3 == Application.systemLanguage.ToString());
            return (language ?? supportedLanguages[0]).Item2;
        }
    }

    /// <summary>Makes languageCode (or the first language when unsupported) current; notifyListeners raises languageChangedEvent.</summary>
    public static void SetTranslation(string languageCode, bool notifyListeners)
    {
        System.Tuple<string, string, string> language = supportedLanguages.Find(l => l.Item2 == languageCode) ?? supportedLanguages[0];
        TranslationStrings strings = Load(language.Item2);
        TranslationStrings fallback = language == supportedLanguages[0] ? strings : Load(supportedLanguages[0].Item2);
        TranslationManager.instance.SetStrings(language.Item2, strings, fallback, notifyListeners);
    }

    private static TranslationStrings Load(string languageCode)
    {
        TranslationStrings strings = Resources.Load<TranslationStrings>("Translations/" + languageCode);
        if (strings != null && strings.stringsInfoDict == null)
            strings.RegenerateDictionary();
        return strings;
    }
}

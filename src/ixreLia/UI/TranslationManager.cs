using System;
using UnityEngine;

namespace ixreLia.UI
{
	/// <summary>
	/// Translated strings of the current language (set by TranslationLoader; the device's language
	/// until then). A key the language lacks comes from the fallback language, else the key itself.
	/// Lives on the root object "TranslationManager", kept across scenes.
	/// </summary>
	public class TranslationManager : MonoBehaviour
	{
		static TranslationManager _instance;
		public static TranslationManager instance { get {
			if (_instance == null) {
				GameObject go = GameObject.Find("/TranslationManager");
				if (go == null) {
					go = new GameObject("TranslationManager");
					DontDestroyOnLoad(go);
				}
				_instance = go.GetComponent<TranslationManager>();
				if (_instance == null)
					_instance = go.AddComponent<TranslationManager>();
			}
			return _instance;
		} }

		public event Action languageChangedEvent;

		[NonSerialized] TranslationStrings _strings;
		[NonSerialized] TranslationStrings _fallbackStrings;

		public string languageCode { get; private set; }

		public void SetStrings(string languageCode, TranslationStrings strings, TranslationStrings fallbackStrings, bool notifyListeners)
		{
			this.languageCode = languageCode;
			_strings = strings;
			_fallbackStrings = fallbackStrings;
			if (notifyListeners && languageChangedEvent != null)
				languageChangedEvent();
		}

		public string GetTranslationString(string key)
		{
			if (string.IsNullOrEmpty(key))
				return string.Empty;
			if (languageCode == null)
				TranslationLoader.SetTranslation(TranslationLoader.systemLanguageCode, false);
			string text;
			if (!TryGet(_strings, key, out text) && !TryGet(_fallbackStrings, key, out text))
				return key;
			return adjustTranslationString(text);
		}

		/// <summary>The translation with {0}, {1}... filled from args; left unfilled when it does not match them.</summary>
		public string GetTranslationStringFormated(string key, params object[] args)
		{
			string text = GetTranslationString(key);
			try {
				return string.Format(text, args);
			} catch (FormatException) {
				Debug.LogWarning("Translation " + key + " does not match its " + args.Length + " arguments");
				return text;
			}
		}

		/// <summary>Expands the currency tokens $s$ (soft) and $h$ (hard) to their icons.</summary>
		public string adjustTranslationString(string text)
		{
			if (string.IsNullOrEmpty(text) || text.IndexOf('$') < 0)
				return text;
			return text.Replace("$s$", "<img>Icons/currencySoft</img>").Replace("$h$", "<img>Icons/currencyHard</img>");
		}

		static bool TryGet(TranslationStrings strings, string key, out string text)
		{
			text = null;
			if (strings == null || strings.stringsInfoDict == null)
				return false;
			TranslationStrings.StringIdWithTranslation entry;
			if (!strings.stringsInfoDict.TryGetValue(key, out entry) || entry.translatedStr == null)
				return false;
			text = entry.translatedStr;
			return true;
		}
	}
}

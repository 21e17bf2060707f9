// Stand-in for Lean Localization (Lean.Localization.LeanLocalization): the current language (kept in PlayerPrefs), the culture (logged), and phrases by name per language, filled through AddPhrase by the game's LeanLocalizationLoader; a missing phrase gives the fallback, else its name; OnLocalizationChanged tells the localized components when the language changes or UpdateTranslations is called.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Localization
{
    public class LeanLocalization : MonoBehaviour
    {
        private const string KEY_LANGUAGE = "LeanLocalization.CurrentLanguage";
        private const string DEFAULT_LANGUAGE = "EN";
        private static readonly Dictionary<string, Dictionary<string, string>> phrases = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public static event Action OnLocalizationChanged;

        // Stand-in only: no phrases until the game's loader adds them, no one told of a change.
        public static void standInReset()
        {
            phrases.Clear();
            OnLocalizationChanged = null;
        }

        public static string CurrentLanguage
        {
            get { return PlayerPrefs.GetString(KEY_LANGUAGE, DEFAULT_LANGUAGE); }
            set
            {
                if (value == CurrentLanguage) return;
                PlayerPrefs.SetString(KEY_LANGUAGE, value);
                Debug.Log("LeanLocalization: language " + value);
                UpdateTranslations();
            }
        }

        public static void UpdateTranslations()
        {
            if (OnLocalizationChanged != null) OnLocalizationChanged();
        }

        public void SetCurrentLanguage(string newLanguage)
        {
            CurrentLanguage = newLanguage;
        }

        public static void SetCurrentCulture(string cultureName)
        {
            Debug.Log("LeanLocalization: culture " + cultureName);
        }

        public static string GetTranslationText(string phraseName, string fallback = null)
        {
            Dictionary<string, string> language;
            string text;
            if (phrases.TryGetValue(CurrentLanguage, out language) && language.TryGetValue(phraseName, out text)) return text;
            return fallback ?? phraseName;
        }

        // The stand-in's own (not Lean's): the phrase table that the game's loader fills.
        public static void AddPhrase(string language, string phraseName, string text)
        {
            Dictionary<string, string> table;
            if (!phrases.TryGetValue(language, out table)) phrases[language] = table = new Dictionary<string, string>();
            table[phraseName] = text;
        }
    }
}

using System.Collections.Generic;
using Lean.Localization;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

namespace QuaroNor.UI
{
    // Fills Lean Localization with the phrases of the game's language files: Resources/languages/<code>.json, {"name": "text"}
    public class LeanLocalizationLoader : MonoBehaviour
    {
        const string LANGUAGES_FOLDER = "languages/";
        const string PREFS_KEY_LANGUAGE = "LeanLocalization.CurrentLanguage";
        const string DEFAULT_LANGUAGE = "EN";

        void Awake()
        {
            LoadFromSource(PlayerPrefs.GetString(PREFS_KEY_LANGUAGE, DEFAULT_LANGUAGE));
        }

        public void LoadFromSource(string languageCode)
        {
            TextAsset file = Resources.Load<TextAsset>(LANGUAGES_FOLDER + languageCode);
            if (file == null)
            {
                Debug.LogWarning("LeanLocalizationLoader: no language file for " + languageCode);
                return;
            }
            foreach (KeyValuePair<string, string> phrase in JsonReader.Deserialize<Dictionary<string, string>>(file.text))
            {
                LeanLocalization.AddPhrase(languageCode, phrase.Key, phrase.Value);
            }
        }
    }
}

/*
 * Loads phrases for the saved language on Awake: the bundled file first, then any downloaded file
 * of that language over it. loadFromServer compares each server language's revision with the one
 * stored in PlayerPrefs and downloads only newer files. A downloaded file for the current language
 * is applied at once and translations refreshed. Files for other languages wait on disk until that
 * language is loaded.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Lean.Localization;
using Pathfinding.Serialization.JsonFx;
using QuaroNor.Parse;
using UnityEngine;

namespace QuaroNor.UI
{
    // Fills Lean Localization with the phrases of the game's language files: Resources/languages/<code>.json, {"name": "text"},
    // and over them the server's newer file of that language once downloaded to persistentDataPath/languages/<code>.json
    public class LeanLocalizationLoader : MonoBehaviour
    {
        const string LANGUAGES_FOLDER = "languages/";
        const string PREFS_KEY_LANGUAGE = "LeanLocalization.CurrentLanguage";
        const string PREFS_KEY_REVISION = "language_revision_";
        const string DEFAULT_LANGUAGE = "EN";

        void Awake()
        {
            // Falls back to EN when no language was saved.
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
            addPhrases(languageCode, file.text);
            if (File.Exists(downloadedFile(languageCode)))
            {
                addPhrases(languageCode, File.ReadAllText(downloadedFile(languageCode)));
            }
        }

        // asks the server for its language files' revisions and downloads those newer than the ones stored
        public void loadFromServer()
        {
            ParseClient.getLanguageRevision(response => {
                foreach (LanguageResponse.Language language in response.result)
                {
                    // A missing stored revision reads as 0, so any positive server revision
                    // downloads the first time.
                    if (language.revision > PlayerPrefs.GetInt(PREFS_KEY_REVISION + language.languageCode, 0))
                    {
                        StartCoroutine(download(language));
                    }
                }
            });
        }

        IEnumerator download(LanguageResponse.Language language)
        {
            string text = null;
            // The target path is the one LoadFromSource reads; the text comes back through the
            // callback.
            yield return StartCoroutine(DownloadHelper.downloadTextFile(language.file.url, downloadedFile(language.languageCode), s => text = s));
            if (string.IsNullOrEmpty(text))
            {
                yield break;
            }
            // Recorded only after text arrived, so a revision is never marked without its file.
            PlayerPrefs.SetInt(PREFS_KEY_REVISION + language.languageCode, language.revision);
            if (language.languageCode == LeanLocalization.CurrentLanguage)
            {
                LoadFromSource(language.languageCode);
                LeanLocalization.UpdateTranslations();
            }
        }

        static string downloadedFile(string languageCode)
        {
            // For FR this gives persistentDataPath/languages/FR.json.
            return Path.Combine(Application.persistentDataPath, LANGUAGES_FOLDER + languageCode + ".json");
        }

        static void addPhrases(string languageCode, string json)
        {
            // The JSON must be a flat object mapping each phrase name to its text.
            foreach (KeyValuePair<string, string> phrase in JsonReader.Deserialize<Dictionary<string, string>>(json))
            {
                LeanLocalization.AddPhrase(languageCode, phrase.Key, phrase.Value);
            }
        }
    }
}

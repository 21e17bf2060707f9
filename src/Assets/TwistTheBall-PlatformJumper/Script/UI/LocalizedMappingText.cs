/*
 * Keeps a Text showing the translation of phraseName. It updates whenever the language, the values
 * or the phrase name change. With no values the translation is shown as is; otherwise its
 * placeholders are filled in order.
 */
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor.UI
{
    // A Text showing the phrase `phraseName`, formatted with the values given, in the current language
    public class LocalizedMappingText : MonoBehaviour
    {
        public string phraseName;
        private string[] values = new string[0];

        void OnEnable()
        {
            LeanLocalization.OnLocalizationChanged += updateUI;
            updateUI();
        }

        void OnDisable()
        {
            LeanLocalization.OnLocalizationChanged -= updateUI;
        }

        public void updateValues(string[] values)
        {
            this.values = values;
            updateUI();
        }

        public void updatePhraseName(string phraseName)
        {
            this.phraseName = phraseName;
            updateUI();
        }

        void updateUI()
        {
            // An empty name leaves the Text's current content untouched.
            if (string.IsNullOrEmpty(phraseName))
            {
                return;
            }
            string phrase = LeanLocalization.GetTranslationText(phraseName);
            // For example, phrase "Level {0}" with values ["3"] shows "Level 3".
            GetComponent<Text>().text = values.Length > 0 ? string.Format(phrase, values) : phrase;
        }
    }
}

/*
 * Shows the user's diamond count in a child Text, refreshing when enabled and when
 * updateAllObjects is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor.UI
{
    public class DiamondUIDirector : MonoBehaviour
    {
        public void updateUI()
        {
            Text text = GetComponentInChildren<Text>();
            if (text != null)
            {
                text.text = User.main.diamonds.ToString();
            }
        }

        void OnEnable()
        {
            updateUI();
        }

        internal static void updateAllObjects()
        {
            // Only active objects are found; inactive ones catch up in OnEnable.
            foreach (DiamondUIDirector director in FindObjectsOfType<DiamondUIDirector>())
            {
                director.updateUI();
            }
        }
    }
}

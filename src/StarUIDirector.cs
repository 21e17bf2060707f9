/*
 * Shows the user's star count in a child Text, then rebuilds its own layout and that of any parent
 * HorizontalLayoutGroup so their size follows the new text. It refreshes on enable, or for every
 * instance through updateAllObjects.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor.UI
{
    public class StarUIDirector : MonoBehaviour
    {
        public void updateUI()
        {
            // Any exception, such as a missing Text, is ignored.
            try
            {
                GetComponentInChildren<Text>().text = User.main.stars.ToString();
                LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
                if (GetComponentInParent<HorizontalLayoutGroup>() != null)
                {
                    LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponentInParent<HorizontalLayoutGroup>().GetComponent<RectTransform>());
                }
            }
            catch (Exception ex) {
            }
        }

        void OnEnable()
        {
            updateUI();
        }

        internal static void updateAllObjects()
        {
            StarUIDirector[] objects = FindObjectsOfType<StarUIDirector>();
            foreach (StarUIDirector b in objects)
            {
                b.updateUI();
            }
        }
    }
}

/*
 * Upper-cases the Text on the same GameObject in LateUpdate, after every Update of the frame, so
 * text set during Update shows in capitals that frame. updateAllObjects converts every enabled
 * helper right away instead of waiting for LateUpdate.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor.UI
{
    // Shows its Text in upper case while enabled
    public class UppercaseHelper : MonoBehaviour
    {
        void LateUpdate()
        {
            updateUI();
        }

        void updateUI()
        {
            Text text = GetComponent<Text>();
            if (text != null && text.text != null)
            {
                text.text = text.text.ToUpper();
            }
        }

        public static void updateAllObjects()
        {
            foreach (UppercaseHelper helper in FindObjectsOfType<UppercaseHelper>())
            {
                if (helper.enabled)
                {
                    helper.updateUI();
                }
            }
        }
    }
}

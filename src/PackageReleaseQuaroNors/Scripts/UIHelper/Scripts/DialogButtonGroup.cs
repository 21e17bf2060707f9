/*
 * Gives a group of text buttons one shared width. Each fitter is briefly enabled to measure its
 * content, and the widest measurement is clamped between minWidth and the maxWidth field. Every
 * content then gets that width, and its parent button gets it plus padding on both sides.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace QuaroNor.UI {
    public class DialogButtonGroup : MonoBehaviour {
        public List<ContentSizeFitter> fitters;
        public float maxWidth = 350f;
        public float minWidth = 240f;
        public float padding = 60f;

        void Start() {
            if (fitters == null) {
                return;
            }
            // This local hides the maxWidth field, which is reached as this.maxWidth at the clamp.
            var maxWidth = 0f;
            foreach (var fitter in fitters) {
                fitter.enabled = true;
                var contentRectTrans = fitter.GetComponent<RectTransform>();
                LayoutRebuilder.ForceRebuildLayoutImmediate(contentRectTrans);

                //get preferred width of content
                var preferredWidth = contentRectTrans.sizeDelta.x;

                if (maxWidth < preferredWidth) {
                    maxWidth = preferredWidth;
                }

                // Disabled again so the fitter does not overwrite the width set in the second
                // loop.
                fitter.enabled = false;
            }

            //clamp size between min and max bound
            maxWidth = Mathf.Clamp(maxWidth, minWidth, this.maxWidth);

            foreach (var fitter in fitters) {
                //set sizeDelta for content
                var contentRectTrans = fitter.GetComponent<RectTransform>();
                contentRectTrans.sizeDelta = new Vector2(maxWidth, contentRectTrans.sizeDelta.y);
                contentRectTrans = fitter.transform.parent.GetComponent<RectTransform>();
                // With the defaults, a widest text of 200 is raised to 240, so each button becomes
                // 240 + 2 * 60 = 360.
                contentRectTrans.sizeDelta = new Vector2(maxWidth + 2 * padding, contentRectTrans.sizeDelta.y);
            }
        }
    }
}

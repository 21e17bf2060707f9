using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor.UI {
    //Scripts to fit width of button that as content has text label
    public class ButtonFitter : MonoBehaviour {
        public ContentSizeFitter contentSizeFitter;
        public float maxWidth = 350f;
        public float minWidth = 240f;
        public float padding = 60f;

        void Start() {
            //get ContentSizeFitter
            if (contentSizeFitter == null) {
                contentSizeFitter = GetComponentInChildren<ContentSizeFitter>();
            }

            //enable ContentSizeFitter to recalculate preferred width
            contentSizeFitter.enabled = true;

            //get RectTransform of content game object
            var contentRectTrans = contentSizeFitter.GetComponent<RectTransform>();
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentRectTrans);

            //get preferred width of content
            var preferredWidth = contentRectTrans.sizeDelta.x;

            //disable ContentSizeFitter to recover sizeDelta of content
            contentSizeFitter.enabled = false;

            //clamp size between min and max bound
            preferredWidth = Mathf.Clamp(preferredWidth, minWidth, maxWidth);

            //set sizeDelta for content
            contentRectTrans.sizeDelta = new Vector2(preferredWidth, contentRectTrans.sizeDelta.y);

            //set sizeDelta for button. note: we do this to support image for button
            contentRectTrans = contentSizeFitter.transform.parent.GetComponent<RectTransform>();
            contentRectTrans.sizeDelta = new Vector2(preferredWidth + 2 * padding, contentRectTrans.sizeDelta.y);
        }
    }
}

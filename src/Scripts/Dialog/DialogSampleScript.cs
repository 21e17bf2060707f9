/*
 * Fills one dialog layout with a title, body text and one, two or three buttons, wires each button
 * to a DialogListener action, then resizes the dialog to fit its text. Each show method switches
 * on the matching button group and body holder and stores the body Text in bodyText. It then calls
 * updateDialogHeight, which measures bodyText, so the body must be chosen first. A button click
 * plays the click sound, calls closeDialog and then runs its listener action if that action is
 * set. The listener is also kept in a field so removeSelf can report the dismissal.
 */
using Lean.Localization;
using QuaroNor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuaroNor.UI {
    public class DialogSampleScript : Dialog {
        /// <summary>
        /// dialogBody serves the one- and two-button layouts and dialogBody3Buttons the
        /// three-button layout; each sits under its own parent object, which the show methods hide.
        /// </summary>
        public Text dialogTitle;
        public Text dialogBody;
        public Text dialogBody3Buttons;

        /// <summary>
        /// The groups are read by child index: child 0, 1 and 2 are the buttons in order, each
        /// holding a Button and a Text label.
        /// </summary>
        public GameObject group1Button;
        public GameObject group2Buttons;
        public GameObject group3Buttons;

        /// <summary>
        /// Set by every show method and read by updateDialogHeight, so it always names the body
        /// text last filled in.
        /// </summary>
        Text bodyText;
        DialogListener listener;

        /// <summary>
        /// Lower bound for the dialog height; shorter content still gets this height.
        /// </summary>
        float minDialogHeight = 600;

        //show a dialog with maximum is 3 button

        public void showDialogConfirm(string title, string description, string confirmButtonLabel, DialogListener listener) {
            group1Button.SetActive(true);
            group2Buttons.SetActive(false);
            group3Buttons.SetActive(false);

            dialogBody3Buttons.transform.parent.gameObject.SetActive(false);

            dialogTitle.text = title;
            bodyText = dialogBody;
            bodyText.text = description;

            group1Button.transform.GetChild(0).GetComponentInChildren<Text>().text = confirmButtonLabel;
            // The Button must sit on the child itself (GetComponent), while the label may be
            // anywhere under it. The lambda captures the method parameter, so a later call that
            // replaces the listener field does not change this button's action.
            group1Button.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() => {
                SoundManager.playDefaultSoundOnClick();
                closeDialog();
                if (listener.button1Action != null) {
                    listener.button1Action();
                }
            });

            // Zero extra height: the single button row fits in the fixed 150 added by
            // updateDialogHeight.
            updateDialogHeight(0);

            this.listener = listener;
        }

        public void showDialog2Buttons(string title, string description, string leftButtonText, string rightButtonText, DialogListener listener) {
            group1Button.SetActive(false);
            group2Buttons.SetActive(true);
            group3Buttons.SetActive(false);

            dialogBody3Buttons.transform.parent.gameObject.SetActive(false);

            dialogTitle.text = title;
            bodyText = dialogBody;
            bodyText.text = description;

            group2Buttons.transform.GetChild(0).GetComponentInChildren<Text>().text = leftButtonText;
            group2Buttons.transform.GetChild(0).GetComponentInChildren<Button>().onClick.AddListener(() => {
                SoundManager.playDefaultSoundOnClick();
                closeDialog();
                if (listener.button1Action != null) {
                    listener.button1Action();
                }
            });

            group2Buttons.transform.GetChild(1).GetComponentInChildren<Text>().text = rightButtonText;
            group2Buttons.transform.GetChild(1).GetComponentInChildren<Button>().onClick.AddListener(() => {
                SoundManager.playDefaultSoundOnClick();
                closeDialog();
                if (listener.button2Action != null) {
                    listener.button2Action();
                }
            });

            updateDialogHeight(0);

            this.listener = listener;
        }


        public void showDialog3Buttons(string title, string description, string topButtonLabel, string midButtonLabel, string bottomButtonLabel, DialogListener listener) {
            group1Button.SetActive(false);
            group2Buttons.SetActive(false);
            group3Buttons.SetActive(true);

            // In the three-button layout the other body holder is hidden, so only
            // dialogBody3Buttons' area is visible.
            dialogBody.transform.parent.gameObject.SetActive(false);

            dialogTitle.text = title;
            bodyText = dialogBody3Buttons;
            bodyText.text = description;

            //group 3 button
            group3Buttons.transform.GetChild(0).GetComponentInChildren<Text>().text = topButtonLabel;
            group3Buttons.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() => {
                SoundManager.playDefaultSoundOnClick();
                closeDialog();
                if (listener.button1Action != null) {
                    listener.button1Action();
                }
            });

            //group 3 button
            group3Buttons.transform.GetChild(1).GetComponentInChildren<Text>().text = midButtonLabel;
            group3Buttons.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => {
                SoundManager.playDefaultSoundOnClick();
                closeDialog();
                if (listener.button2Action != null) {
                    listener.button2Action();
                }
            });

            //group 3 button
            group3Buttons.transform.GetChild(2).GetComponentInChildren<Text>().text = bottomButtonLabel;
            group3Buttons.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() => {
                SoundManager.playDefaultSoundOnClick();
                closeDialog();
                if (listener.button3Action != null) {
                    listener.button3Action();
                }
            });

            // The stacked three-button group is taller, so its own height is added on top of the
            // fixed 150.
            updateDialogHeight(group3Buttons.GetComponent<RectTransform>().sizeDelta.y);

            this.listener = listener;
        }

        /// <summary>
        /// Sums title height, body height, a fixed 150 and additionalHeight, and keeps at least
        /// minDialogHeight. For example, title 100 and body 200 with no extra give 450, raised to
        /// 600; a body of 500 gives 750, which is kept. Only the height changes; the width stays as
        /// it was.
        /// </summary>
        void updateDialogHeight(float additionalHeight) {
            // Forces an immediate layout pass so the body's sizeDelta already reflects the new
            // text in this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(bodyText.GetComponent<RectTransform>());

            var titleHeight = dialogTitle.transform.parent.GetComponent<RectTransform>().sizeDelta.y;
            var bodyHeight = bodyText.GetComponent<RectTransform>().sizeDelta.y;
            var idealHeight = titleHeight + bodyHeight + 150 + additionalHeight;

            var finalHeight = Mathf.Max(idealHeight, minDialogHeight);
            var parentRectTrans = gameObject.GetComponent<RectTransform>();
            parentRectTrans.sizeDelta = new Vector2(parentRectTrans.sizeDelta.x, finalHeight);
            UppercaseHelper.updateAllObjects();
        }

        /// <summary>
        /// On removal, the stored listener's onDismissed runs first if set, then the dialog's scene
        /// is unloaded.
        /// </summary>
        protected override void removeSelf() {
            if (listener.onDismissed != null) {
                listener.onDismissed();
            }
            SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/Dialog");
        }
    }
}

/*
 * Opens a dialog by loading the dialog scene additively, then hands the new dialog script the
 * caller's texts and a fresh listener. Each public method returns that listener at once, before
 * the scene has loaded. The listener reaches the dialog only when loading completes, so callers
 * can attach button actions to it after the call returns.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuaroNor.UI
{
    public class DialogUtil
    {
        const string DIALOG_SCENE = "TwistTheBall-PlatformJumper/Scene/Dialog";

        public static DialogListener showDialogConfirm(string title, string description, string label)
        {
            return show((dialog, listener) => dialog.showDialogConfirm(title, description, label, listener));
        }

        public static DialogListener showDialog2Buttons(string title, string description, string left, string right)
        {
            return show((dialog, listener) => dialog.showDialog2Buttons(title, description, left, right, listener));
        }

        public static DialogListener showDialog3Buttons(string title, string description, string top, string mid, string bottom)
        {
            return show((dialog, listener) => dialog.showDialog3Buttons(title, description, top, mid, bottom, listener));
        }

        static DialogListener show(Action<DialogSampleScript, DialogListener> onLoaded)
        {
            DialogListener listener = new DialogListener();
            // Dialog scripts that are already open are recorded before loading. Once the scene is
            // in, the script not in this list is taken as the new dialog. If several are new,
            // Array.Find takes the first of them, and if none is new the callback gets null.
            DialogSampleScript[] closing = GameObject.FindObjectsOfType<DialogSampleScript>();
            SceneManager.LoadSceneAsync(DIALOG_SCENE, LoadSceneMode.Additive).completed += operation =>
            {
                onLoaded(Array.Find(GameObject.FindObjectsOfType<DialogSampleScript>(), dialog => Array.IndexOf(closing, dialog) < 0), listener);
            };
            return listener;
        }
    }
}

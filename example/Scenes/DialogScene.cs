// Scene "Dialog": the game's dialog with 1, 2 or 3 buttons (DialogSampleScript), as DialogUtil fills it; and the UI helpers of the dialog scenes.
using System;
using System.Collections.Generic;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class DialogScene
    {
        public const string NAME = "TwistTheBall-PlatformJumper/Scene/Dialog";

        // a UI object: a RectTransform, then the components
        internal static GameObject ui(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var type in components) go.AddComponent(type);
            return go;
        }

        internal static Text label(string name, Transform parent, string value = "")
        {
            var text = ui(name, parent, typeof(Text)).GetComponent<Text>();
            text.text = value;
            return text;
        }

        internal static Image image(string name, Transform parent)
        {
            return ui(name, parent, typeof(Image)).GetComponent<Image>();
        }

        internal static Button button(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
        {
            var button = ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
            if (onClick != null) button.onClick.AddListener(onClick);
            return button;
        }

        // a Dialog: its root (the Image behind) and child 0, the panel that slides in and out, with the close button
        internal static T dialog<T>(out Transform panel) where T : Dialog
        {
            var dialog = ui(typeof(T).Name, null, typeof(T)).GetComponent<T>();
            panel = ui("Panel", dialog.transform, typeof(Image)).transform;
            ((RectTransform)panel).sizeDelta = new Vector2(900, 700);
            button("Button Close", panel, dialog.onClickButtonClose);
            return dialog;
        }

        public static void build()
        {
            var dialog = ui("Dialog", null, typeof(DialogSampleScript)).GetComponent<DialogSampleScript>();
            var panel = ui("Panel", dialog.transform, typeof(Image)).transform;
            dialog.dialogTitle = label("Title", ui("Title Group", panel).transform);
            dialog.dialogBody = label("Body", ui("Body Group", panel).transform);
            dialog.dialogBody3Buttons = label("Body", ui("Body Group 3 Buttons", panel).transform);
            dialog.group1Button = buttons("Group 1 Button", panel, 1);
            dialog.group2Buttons = buttons("Group 2 Buttons", panel, 2);
            dialog.group3Buttons = buttons("Group 3 Buttons", panel, 3);
        }

        // a row of buttons, each with a label that fits its width (DialogButtonGroup, or ButtonFitter for a single one)
        static GameObject buttons(string name, Transform parent, int count)
        {
            var group = ui(name, parent);
            var fitters = new List<ContentSizeFitter>();
            for (int i = 0; i < count; i++)
            {
                var b = button("Button " + i, group.transform, null);
                fitters.Add(label("Label", b.transform).gameObject.AddComponent<ContentSizeFitter>());
                if (count == 1) b.gameObject.AddComponent<ButtonFitter>();
            }
            if (count > 1) group.AddComponent<DialogButtonGroup>().fitters = fitters;
            return group;
        }
    }
}

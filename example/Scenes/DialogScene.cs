// Scene "Dialog": the game's dialog with 1, 2 or 3 buttons (DialogSampleScript), as DialogUtil fills it.
using System.Collections.Generic;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;
using static Host.Kit;

namespace Host
{
    /// <summary>
    /// DialogScene builds the dialog directly with ui rather than Kit.dialog: a title, two bodies
    /// (the second for three buttons) and three button rows.
    /// </summary>
    public static class DialogScene
    {
        public const string NAME = "TwistTheBall-PlatformJumper/Scene/Dialog";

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
                // The buttons get no click handler here.
                var b = button("Button " + i, group.transform, null);
                // Every label fits its own content, whatever the count.
                fitters.Add(label("Label", b.transform).gameObject.AddComponent<ContentSizeFitter>());
                // A single button fits itself through ButtonFitter.
                if (count == 1) b.gameObject.AddComponent<ButtonFitter>();
            }
            // With two or three buttons the group gets DialogButtonGroup with the label fitters in
            // button order; a single button leaves the group with no such component.
            if (count > 1) group.AddComponent<DialogButtonGroup>().fitters = fitters;
            return group;
        }
    }
}

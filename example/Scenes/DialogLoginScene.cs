// Scene "DialogLogin": sign in with Facebook or Google (DialogLoginScript).
using QuaroNor.UI;
using UnityEngine;
using static Host.Kit;

namespace Host
{
    /// <summary>
    /// DialogLoginScene builds the sign-in dialog with one button per service, each wired to its
    /// sign-in method.
    /// </summary>
    public static class DialogLoginScene
    {
        public const string NAME = "TwistTheBall-PlatformJumper/Scene/DialogLogin";

        public static void build()
        {
            Transform panel;
            var dialog = dialog<DialogLoginScript>(out panel);
            button("Button Facebook", panel, dialog.signInFacebook);
            button("Button Google", panel, dialog.signInGoogle);
            dialog.indicator = ui("Indicator", panel);
            // The indicator starts hidden.
            dialog.indicator.SetActive(false);
        }
    }
}

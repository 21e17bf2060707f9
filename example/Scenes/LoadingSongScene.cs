// Scene "LoadingSong": the dialog shown while a server song downloads (LoadingProgress).
using QuaroNor.UI;
using UnityEngine;
using static Host.Kit;

namespace Host
{
    public static class LoadingSongScene
    {
        public const string NAME = "TwistTheBall-PlatformJumper/Scene/LoadingSong";

        public static void build()
        {
            Transform panel;
            // dialog returns the LoadingProgress component and hands back the panel that the title
            // and bar go under.
            var dialog = dialog<LoadingProgress>(out panel);
            dialog.songTitle = label("Song Title", panel);
            dialog.progressBar = image("Progress Bar", panel);
            // A fill of 0 starts the bar empty.
            dialog.progressBar.fillAmount = 0;
        }
    }
}

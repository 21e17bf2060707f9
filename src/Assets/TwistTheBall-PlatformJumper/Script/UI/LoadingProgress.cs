/*
 * Shows the song title and the download progress as the bar's fill, 0 to 1. Closing by button or
 * back key cancels the download and clears the songbook's animating flag before the base dialog
 * closes. Removal unloads the dialog's scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuaroNor.UI
{
    // The "LoadingSong" dialog shown while a server song downloads
    public class LoadingProgress : Dialog
    {
        public Text songTitle;
        public Image progressBar;

        public void setSongTitle(string title)
        {
            songTitle.text = title;
        }

        public void setProgress(float progress)
        {
            progressBar.fillAmount = progress;
        }

        public override void onClickButtonClose()
        {
            SongHelper.cancelDownload();
            Songbook songbook = FindObjectOfType<Songbook>();
            // The songbook may not be loaded, hence the check.
            if (songbook != null)
            {
                songbook.isAnimating = false;
            }
            base.onClickButtonClose();
        }

        public override bool onBackPress()
        {
            onClickButtonClose();
            // true reports the back press as handled.
            return true;
        }

        protected override void removeSelf()
        {
            SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/LoadingSong");
        }
    }
}

/*
 * Base for song-list rows that share preview playback, with subclasses supplying
 * onClickButtonPlay. A preview tap toggles between two actions. Stopping hides the progress ring
 * and the disc spin. Starting loads the song, creates preview data once and reuses it, then starts
 * the player and wires up the progress bar. Progress callbacks fill the ring unless the user is
 * dragging it, and a natural stop resets the same UI.
 */
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuaroNor.UI
{
public abstract class SongHolderGeneral : MonoBehaviour {

    public GameObject previewProgress;
    public RotateOverTime discRotateOverTime;

    //Ref
    protected SongData songData;

    protected bool isPreviewing = false;
    protected PreviewData previewData;
    protected bool isSeeking = false;

    private bool autoPlay = false;

    static int bgColorIndex = 0;

    public void OnClickButtonPreview()
    {
        if (autoPlay)
        {
            onClickButtonPlay();
            GameSystem.isAutoplay = true;
            return;
        }

        Songbook songbook = FindObjectOfType<Songbook>();
        // Preview is blocked while the songbook animates; without a songbook the tap goes ahead.
        if (songbook != null && songbook.isAnimating)
            return;
        print("preview: isPreviewing = " + isPreviewing);
        if (isPreviewing)
        {
            isPreviewing = false;
            SongPreviewer.instance.stop();
            previewProgress.SetActive(false);
            discRotateOverTime.enabled = false;
        } else
        {
            SongHelper.loadSong(songData, () =>
            {
                RubyAnalytics.logEventCount("all_song_preview");
                RubyAnalytics.logEventCount("song_preview_" + songData.title);

                isPreviewing = true;
                if (previewData == null)
                {
                    previewData = SongPreviewer.createPreviewData(songData, (percent) =>
                     {
                         onPreviewProgress(percent);
                     }, () =>
                     {
                         onPreviewStop();
                     }, false);
                }
                SongPreviewer.instance.play(previewData);
                discRotateOverTime.enabled = true;
                previewProgress.SetActive(true);
                // The progress director is optional; when present, it reports drag phases to
                // onPreviewSeek.
                previewProgress.GetComponentInChildren<PreviewProgressDirector>()?.initialize(onPreviewSeek);
            });
        }
    }

    /// <summary>
    /// Phases are expected in the order began, any number of seeked, then ended. The bar follows
    /// the finger while player progress is ignored, and playback jumps only on release; releasing
    /// at 0.4 seeks to 40 percent.
    /// </summary>
    private void onPreviewSeek(string phase, float percent)
    {
        if (phase.Equals("began"))
        {
            isSeeking = true;
        }
        else if (phase.Equals("seeked"))
        {
            Debug.Log("previewProgress" + previewProgress + " " + percent);
            previewProgress.GetComponent<Image>().fillAmount = percent;
        }
        else if (phase.Equals("ended"))
        {
            isSeeking = false;
            SongPreviewer.instance.seekTo(percent);
        }
    }

    private void onPreviewProgress(float percent)
    {
        if (!isSeeking)
        {
            previewProgress.GetComponent<Image>().fillAmount = percent;
        }
    }

    private void onPreviewStop()
    {
        discRotateOverTime.enabled = false;
        isPreviewing = false;
        previewProgress.SetActive(false);
    }

    public abstract void onClickButtonPlay();

}
}

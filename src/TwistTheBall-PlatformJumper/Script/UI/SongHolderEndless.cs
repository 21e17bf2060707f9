/*
 * Shows the endless-mode best score for a song and starts endless play from the songbook; the
 * button does nothing while the songbook is animating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuaroNor.UI;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace QuaroNor.UI
{
public class SongHolderEndless : MonoBehaviour {

    public Text textBestScore;

    //ref
    public SongData songData;

    internal void setSongData(SongData songData)
    {
        this.songData = songData;
        textBestScore.text = Score.loadBestScore(songData.file).ToString();
    }

    public void updateUI()
    {
        textBestScore.text = Score.loadBestScore(songData.file).ToString();
    }

    public void onClickButtonPlay()
    {
        if (!GameObject.FindObjectOfType<Songbook>().isAnimating)
        {
            GameManager.songData = songData;
            SongPreviewer.instance.stop();
            SoundManager.playDefaultSoundOnClick();
            // The coroutine runs to its first yield immediately, so the mode is set and the
            // songbook starts disappearing before isAnimating is set below.
            StartCoroutine(loadGameplayScene());
            GameObject.FindObjectOfType<Songbook>().isAnimating = true;
            RubyAnalytics.logEventCount("endless_play_count");
        }
    }

    IEnumerator loadGameplayScene()
    {
        GameManager.setGameMode(GameManager.MODE_ENDLESS);
        GameObject.FindObjectOfType<Songbook>().disappearNDestroy(null);
        // Gives the songbook 0.7 seconds of its exit before the gameplay scene is added on top of
        // the current scenes.
        yield return new WaitForSeconds(0.7f);
        SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/PlatformJumper", LoadSceneMode.Additive);
    }
}
}

/*
 * Shows a song title in the unlocked-song dialog and starts that song. Playing closes the dialog,
 * then removes the songbook, then adds the gameplay scene, with each step waiting for the previous
 * callback.
 */
using UnityEngine;
using QuaroNor.UI;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace QuaroNor.UI
{
public class UnlockedSongHolder : SongHolderGeneral  {

    public Text textSongTitle;

    internal void setSongData(SongData songData)
    {
        this.songData = songData;
        textSongTitle.text = songData.title;
    }

    public override void onClickButtonPlay()
    {
        Songbook songbook = FindObjectOfType<Songbook>();
        // This needs a Songbook in the scene. A tap during an animation is ignored, and the flag
        // is set below so later taps are ignored too.
        if (songbook.isAnimating) return;
        //analytics
        RubyAnalytics.logEventCount("all_song_play_count" + songData.title);

        print("play: " + songData.file);
        GameManager.songData = songData;
        SongPreviewer.instance.stop();
        SoundManager.playDefaultSoundOnClick();
        songbook.isAnimating = true;
        SongHelper.loadSong(songData, () =>
        {
            GameManager.setGameMode(GameManager.MODE_NOMAL);
            FindObjectOfType<UnlockedSongScene>().closeDialog(() =>
            {
                FindObjectOfType<Songbook>().disappearNDestroy(() =>
                {
                    SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/PlatformJumper", LoadSceneMode.Additive);
                });
            });
        });
    }
}
}

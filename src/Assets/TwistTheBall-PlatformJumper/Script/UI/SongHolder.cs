/*
 * Drives one row of the songbook. setSongData stores the song and shows its title, then updateUI
 * picks the locked, watch-ad or unlocked state. Ordinary songs unlock by star count, and songs
 * typed "ads" unlock after a rewarded video; both paths end in setSongUnlocked. Pressing play
 * records the song in GameManager, stops the preview and loads the song. It then hands off to the
 * free shop or songbook exit animation before the gameplay scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using QuaroNor.UI;
using UnityEngine.UI;

namespace QuaroNor.UI
{
public class SongHolder : SongHolderGeneral {

    public Text title;
    public LocalizedMappingText descriptionText;

    public Transform starLevel;

    public GameObject buttonPlay;
    public GameObject lockedGroup;
    public GameObject btnWatchAds;

    internal void setSongData(SongData songData)
    {
        this.songData = songData;
        title.text = songData.title;
        updateUI();
    }

    public void updateUI()
    {
        // Songs not typed "ads" are gated only by stars. For example, starsToUnlock 10 unlocks
        // once User.main.stars reaches 10, and 0 always unlocks.
        if (!songData.type.Equals("ads"))
        {
            //songbook_btn_free_next = PLAY NOW
            btnWatchAds.SetActive(false);
            if (songData.starsToUnlock == 0 || songData.starsToUnlock <= User.main.stars)
            {
                //unlocked
                setSongUnlocked(songData);
            }
            else
            {
                // While still locked, the localized description is filled with the required count,
                // so 10 appears in the locked text.
                descriptionText.updateValues(new string[] { songData.starsToUnlock.ToString() });
            }
        } else
        {
            // Ad-gated songs never show the star lock group; the flag stored by SongHelper decides
            // between the play and watch-ad buttons.
            lockedGroup.SetActive(false);
            //check if unlocked by ads
            if (SongHelper.isUnlockedByWatchingAds(songData.songId))
            {
                setSongUnlocked(songData);
            } else
            {
                buttonPlay.SetActive(false);
                btnWatchAds.SetActive(true);
                descriptionText.updatePhraseName("watch_ads_to_unlock");
            }
        }
    }

    private void setSongUnlocked(SongData songData)
    {
        starLevel.gameObject.SetActive(true);
        buttonPlay.SetActive(true);
        lockedGroup.SetActive(false);
        btnWatchAds.SetActive(false);
        descriptionText.gameObject.SetActive(false);

        //star
        int numStar = Score.loadBestStars(songData.file);
        // Sets the filled-star sprite on the first numStar children of starLevel, so starLevel
        // needs at least that many children; 2 best stars fills children 0 and 1.
        for (int i = 0; i < numStar; i++)
        {
            Image imageStar = starLevel.GetChild(i).GetComponent<Image>();
            imageStar.sprite = Resources.Load<Sprite>("ic_star_effect");
            imageStar.SetNativeSize();
        }
    }

    public void onBtnWatchClick()
    {
        SoundManager.playDefaultSoundOnClick();
        // In the Windows editor the song is unlocked, recorded and started at once. Elsewhere the
        // same steps run only in the rewarded-video callback, after the availability check passes.
        if(Application.platform == RuntimePlatform.WindowsEditor)
        {
            setSongUnlocked(songData);
            SongHelper.setUnlockedByWatchingAds(songData.songId);
            onClickButtonPlay();
        } else
        {
            if (AdsManager.checkRewardVideoIncludeErrorDialog())
            {
                GameObject.FindObjectOfType<AdsManager>()
                    .ShowRewardedVideo((t) => {
                        setSongUnlocked(songData);
                        SongHelper.setUnlockedByWatchingAds(songData.songId);
                        onClickButtonPlay();
                    });
            }
        }
    }

    public override void onClickButtonPlay()
    {
        GameSystem.isAutoplay = false;
        //analytics
        RubyAnalytics.logEventActionValue("all_song_play_count", "song_title", songData.title, null, 1);

        print("play: " + songData.file);
        GameManager.songData = songData;
        SongPreviewer.instance.stop();
        SoundManager.playDefaultSoundOnClick();
        Songbook songbook = GameObject.FindObjectOfType<Songbook>();
        FreeShop freeShop = GameObject.FindObjectOfType<FreeShop>();
        // The isAnimating flag is used only when a songbook is open without a free shop; a
        // repeated tap during the exit animation returns early.
        if (songbook != null && freeShop == null)
        {
            if (songbook.isAnimating) return;
            else if (songbook != null)
            {
                songbook.isAnimating = true;
            }
        }
        // The exit waits for the song to load. The free shop takes priority over the songbook, and
        // with neither present the callback only sets the game mode.
        SongHelper.loadSong(songData, () =>
        {
            GameManager.setGameMode(GameManager.MODE_NOMAL);
            if (freeShop != null)
            {
                freeShop.startDisappearanceEffect(loadGameplayScene);
            }
            else if (songbook != null)
            {
                songbook.startDisappearanceEffect(loadGameplayScene);
            }
        });
    }

    void loadGameplayScene()
    {
        // Without the additive mode, the gameplay scene replaces the open scenes.
        SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/PlatformJumper");
    }
}
}

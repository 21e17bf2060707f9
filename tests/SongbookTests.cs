// Jobs 2 (song book), 3 (song preview), 13 (daily reward popup), 27 (new songs unlocked popup), and the rules they rest on.
using System;
using System.Linq;
using Host;
using DailyRewardScene = QuaroNor.UI.DailyRewardScene;
using QuaroNor;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SongbookTests : GameTest
    {
        /// <summary>
        /// the most stars one song can hold; earned fills the songs in order up to it.
        /// </summary>
        const int MAX_STARS = 3;

        // the player earned these stars (the first song, then the second), and has claimed today's reward unless a test wants the popup
        static void earned(int total, bool dailyClaimed = true)
        {
            // e.g. total 4: the first song gets 3 and the second 1; total 3 stops after the first
            // song, as stars drops to 0.
            int stars = total;
            foreach (var song in new[] { "encrypted/Emotional EDM", "encrypted/EDM Party" })
            {
                if (stars <= 0) break;
                Score.saveBestStars(song, Math.Min(stars, MAX_STARS));
                Score.checkToSaveScore(song, 1000);
                stars -= MAX_STARS;
            }
            PlayerPrefs.SetInt("user_stars", total);
            // today's local date as yyyyMMdd marks the reward claimed.
            if (dailyClaimed) PlayerPrefs.SetString("daily_reward_last_claimed_date", DateTime.Now.ToString("yyyyMMdd"));
        }

        // the song book up, with the server's songs listed (their arrival rebuilds the list)
        static void songbook()
        {
            boot();
            // waits for the list rebuilt with the server's songs and for the book's animation to
            // end, then one second more.
            runUntil(() => SongData.songList.Any(s => s.songId == "server_song_1") && find<SongHolder>() != null && !find<Songbook>().isAnimating);
            EngineHost.Run(1f);
        }

        /// <summary>
        /// Single fails the test if no holder, or more than one, has the title.
        /// </summary>
        static SongHolder holder(string title)
        {
            return UnityEngine.Object.FindObjectsOfType<SongHolder>().Single(h => h.title.text == title);
        }

        [Fact]
        public void songBookLocksSongsByStarsOrAdsAndAWatchedVideoUnlocksOne()
        {
            earned(3);
            songbook();
            Assert.True(holder("EDM Party").buttonPlay.activeSelf);
            Assert.True(holder("Server Song").buttonPlay.activeSelf);
            var byStars = holder("Make Them Move");
            // a song locked by stars shows the lock, but neither the play nor the ad button.
            Assert.True(byStars.lockedGroup.activeSelf && !byStars.buttonPlay.activeSelf && !byStars.btnWatchAds.activeSelf);
            var byAds = holder("Epic Dubstep Sport");
            Assert.True(byAds.btnWatchAds.activeSelf && !byAds.buttonPlay.activeSelf);
            Assert.Equal("EDM Party", find<ItemNextSong>().title.text);
            Assert.True(find<ItemLogin>().gameObject.activeSelf);
            // the rate item sits just before the book's last item.
            Assert.Equal(find<Songbook>().lastItem.GetSiblingIndex() - 1, find<ItemRate>().transform.GetSiblingIndex());
            click(find<ItemRate>().transform.Find("Button Rate").gameObject);
            Assert.Contains("Application.OpenURL: " + Constant.ANDROIDURL, EngineHost.log);
            click(find<ItemLogin>().transform.Find("Button Login").gameObject);
            runUntil(() => EngineHost.loadedScenes.Contains("DialogLogin"));

            click(byAds.btnWatchAds);
            runUntil(() => find<GameManager>() != null);
            // exactly one rewarded video is shown, and it both unlocks the song and starts it.
            Assert.Equal(new[] { IronSource.REWARDED_VIDEO }, IronSource.standInShown);
            Assert.True(SongHelper.isUnlockedByWatchingAds("Epic Dubstep Sport"));
            Assert.Equal("Epic Dubstep Sport", GameManager.songData.title);
        }

        [Fact]
        public void aSongUnlocksExactlyAtItsStarsToUnlock()
        {
            // 3 stars on the first song and 1 on the second: the 4 that "Make Them Move" needs,
            // one more than the total that left it locked in the test above.
            earned(4);
            songbook();
            Assert.True(holder("Make Them Move").buttonPlay.activeSelf);
            // the next-song card passes over the ad song that no video unlocked
            Assert.Equal("Make Them Move", find<ItemNextSong>().title.text);
        }

        [Fact]
        public void theDiscPreviewsTheSongWithProgressSeekAndStop()
        {
            earned(3);
            songbook();
            var song = holder("EDM Party");
            click(song.discRotateOverTime.gameObject);
            EngineHost.Run(1f);
            Assert.Equal("EDM Party", SongPreviewer.instance.previewData.songData.title);
            var progress = song.previewProgress.GetComponent<Image>();
            Assert.True(song.previewProgress.activeSelf && song.discRotateOverTime.enabled);
            // one second of a 30 s preview is about 0.033 of the ring.
            Assert.InRange(progress.fillAmount, 0.02f, 0.05f);

            // the finger drags the ring's handle to the right, the top and the left of the ring's centre (the screen's centre); the song's audio
            // follows (up to its placeholder clip's end, shorter than the 30 s preview)
            var handle = song.previewProgress.GetComponentInChildren<PreviewProgressDirector>();
            // going counter-clockwise from the top, a quarter of the ring per 0.25: top 0, left
            // 0.25, right 0.75.
            Vector2[] fingers = { CENTER + new Vector2(100, 0), CENTER + new Vector2(0, 100), CENTER - new Vector2(100, 0) };
            float[] percents = { 0.75f, 0f, 0.25f };
            for (int i = 0; i < fingers.Length; i++)
            {
                var finger = new PointerEventData { position = fingers[i] };
                handle.OnBeginDrag(finger);
                handle.OnDrag(finger);
                // compared to 3 decimal places.
                Assert.Equal(percents[i], progress.fillAmount, 3);
                handle.OnEndDrag(finger);
                // e.g. 0.25 of a 30 s preview is 7.5 s, capped at the clip's length.
                float time = percents[i] * SongPreviewer.instance.previewData.duration;
                Assert.Contains(find<SoundManager>().gameObject.GetComponents<AudioSource>(), a => a.isPlaying && a.time == Mathf.Min(time, a.clip.length));
                EngineHost.Run(0.5f);
                // half a second adds about 0.017 of a 30 s preview, within the 0.05 allowed.
                Assert.InRange(progress.fillAmount, percents[i], percents[i] + 0.05f);
            }

            click(song.discRotateOverTime.gameObject);
            // one frame for the second click's stop to take effect.
            EngineHost.Frame();
            Assert.Null(SongPreviewer.instance.previewData);
            Assert.False(song.previewProgress.activeSelf || song.discRotateOverTime.enabled);
        }

        // a preview of a song's notes (not an encrypted song) dragged past its last note's start ends there, replaying no note before it
        [Fact]
        public void aNotesPreviewSeekedPastItsLastNoteEndsAtOnce()
        {
            songbook();
            var previewer = SongPreviewer.instance;
            previewer.play(SongPreviewer.createPreviewData(new SongData { file = "songs/endless/Twinkle" }));
            EngineHost.Run(2f);
            previewer.seekTo(1f);
            EngineHost.Frame();
            Assert.Null(previewer.previewData);
        }

        [Fact]
        public void theDailyRewardPopupGivesTheDaysDiamondsOnce()
        {
            // the reward is left unclaimed, so the popup opens at boot.
            earned(3, false);
            boot();
            runUntil(() => find<DailyRewardScene>() != null);
            EngineHost.Run(1f);
            var reward = find<DailyRewardScene>();
            // the first day's reward is 10 diamonds, and the footer badge counts one unclaimed.
            Assert.Equal("+10", reward.rewardText.text);
            Assert.Equal("1", find<DailyRewardNotification>().GetComponentInChildren<Text>().text);
            int diamonds = User.main.diamonds;
            click("Button Claim");
            runUntil(() => find<DailyRewardScene>() == null);
            Assert.Equal(diamonds + 10, User.main.diamonds);
            Assert.False(DailyRewardScene.hasDailyReward());

            // opened again the same day from the footer, after a look at the leaderboard: nothing to claim, and Claim gives nothing
            click("Button Leaderboard");
            EngineHost.Run(1f);
            click("Button Daily Reward");
            runUntil(() => find<DailyRewardScene>() != null);
            EngineHost.Run(1f);
            // with nothing left to claim, the reward text is empty.
            Assert.Equal("", find<DailyRewardScene>().rewardText.text);
            click("Button Claim");
            runUntil(() => find<DailyRewardScene>() == null);
            Assert.Equal(diamonds + 10, User.main.diamonds);
            Assert.Equal(0, DailyRewardScene.countUnclaimedReward());
        }

        [Fact]
        public void starsRisingPastASongShowItInTheNewSongsPopupAfterTheDailyReward()
        {
            // the stars stored at the start unlocked nothing new; the three that EDM Party earns unlock "Make Them Move"
            earned(3, false);
            boot();
            runUntil(() => find<DailyRewardScene>() != null);
            EngineHost.Run(2f);
            click("Button Claim");
            EngineHost.Run(2f);
            // claiming the reward opens no unlocked-songs popup, as nothing new was unlocked at
            // boot.
            Assert.Null(find<UnlockedSongScene>());
            featuredSong();
            click("Button Home");
            runUntil(() => find<UnlockedSongHolder>() != null);
            Assert.Equal("Make Them Move", Assert.Single(UnityEngine.Object.FindObjectsOfType<UnlockedSongHolder>()).textSongTitle.text);
            // the popup also starts a preview of the song it shows.
            Assert.Equal("Make Them Move", SongPreviewer.instance.previewData.songData.title);
        }
    }
}

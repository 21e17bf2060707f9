/*
 * Drives the game through EngineHost's simulated frames and checks its ads through IronSource,
 * whose standInShown lists what has been shown and whose standInFill and standInVideoCompletes
 * decide whether an ad loads and whether a video plays to its end. The tests cover three things:
 * when interstitials come over four songs, that an unfinished or unloaded rewarded video pays
 * nothing, and what a hand-built AdsSampleUI shows. Each test calls boot first.
 */
using Evvezo.Utils;
using Host;
using QuaroNor;
using QuaroNor.TwistTheBall;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class AdsTests : GameTest
    {
        // a song started by a tap ends at the first turn (nobody turns the ball); the result screen counts it for the interstitials
        static void fallAndReachTheResult()
        {
            EngineHost.Run(1f);
            EngineHost.Tap(CENTER);
            // The Summary screen appearing is taken as the end of the song; its Home button turns
            // active later, so the helper waits for that too before anything is clicked.
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<Summary>() != null, 60), "no fall");
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<Summary>().buttonHome.gameObject.activeInHierarchy, 10));
            EngineHost.Run(1f);
        }

        [Fact]
        public void anInterstitialFollowsEverySecondSongButNotWithinTheCappingTime()
        {
            boot();
            // The interstitial must be loaded before the songs start, and running through the
            // whole capping time first keeps the capping from blocking the first interstitial that
            // falls due.
            runUntil(() => IronSource.Agent.isInterstitialReady());
            EngineHost.Run(AdsService.Instance.intestitialAdsTimeCapping);
            GameSystem.isAutoplay = false;
            find<ItemNextSong>().buttonPlay.GetComponent<Button>().onClick.Invoke();
            runUntil(() => find<GameManager>() != null);

            // shownAfterSong[i] is the running total of shown ads after song i+1; songs after the
            // first start again from the result screen's Restart button.
            int[] shownAfterSong = new int[4];
            for (int song = 0; song < shownAfterSong.Length; song++)
            {
                if (song > 0) click("Button Restart");
                fallAndReachTheResult();
                shownAfterSong[song] = IronSource.standInShown.Count;
            }
            // the 4th song is due one, but the last was shown less than the capping time ago
            Assert.Equal(new[] { 0, 1, 1, 1 }, shownAfterSong);
            Assert.Equal(IronSource.INTERSTITIAL, IronSource.standInShown[0]);
        }

        /// <summary>
        /// There are two cases: a loaded video that is not watched to its end, and no ad at all
        /// with a video that would have completed. Both must leave the 10 diamonds alone.
        /// </summary>
        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void aVideoRewardsNothingUnlessFinished(bool fill, bool completes)
        {
            // The diamonds are set in PlayerPrefs before boot, so User.main starts with 10.
            PlayerPrefs.SetInt("user_diamonds", 10);
            boot();
            click("Button Free Shop");
            runUntil(() => find<FreeShop>() != null);
            IronSource.standInFill = fill;
            IronSource.standInVideoCompletes = completes;

            click("Button Get");
            // Five seconds outlasts the ad request time-out seen in the sample test, where loading
            // still showed after 1 second and was gone after 6.
            EngineHost.Run(5f);
            Assert.Equal(10, User.main.diamonds);
            Assert.Equal(fill ? 1 : 0, IronSource.standInShown.Count);
            // no fill: the error dialog instead of the video
            Assert.Equal(fill, find<DialogSampleScript>() == null);
        }

        [Fact]
        public void theAdsSampleUiShowsTheRewardTheCappingTimeAndTheTimeOut()
        {
            boot();
            runUntil(() => IronSource.Agent.isInterstitialReady());
            // The object stays inactive while its fields are filled, so the component's Awake and
            // OnEnable, which Unity defers on an inactive object, find them set.
            var go = Kit.make("Ads Sample", null);
            go.SetActive(false);
            var sample = go.AddComponent<AdsSampleUI>();
            var loading = Kit.make("Loading", go.transform);
            var message = Kit.make("Message", go.transform);
            Kit.set(sample, "loadingTab", loading);
            Kit.set(sample, "messageTab", message);
            foreach (var field in new[] { "txtDiamondReward", "txtCappingTime", "txtInfo" }) Kit.set(sample, field, Kit.label(field, go.transform, ""));
            go.SetActive(true);
            var text = (System.Func<string, string>)(field => ((Text)Kit.get(sample, field)).text);

            EngineHost.Run(AdsService.Instance.intestitialAdsTimeCapping);
            sample.ShowInterstitialAds();
            EngineHost.Run(1f);
            Assert.Equal(new[] { IronSource.INTERSTITIAL }, IronSource.standInShown);
            // a second after the interstitial: the capping time left, in whole seconds
            Assert.InRange(int.Parse(text("txtCappingTime")), 58, 59);

            sample.ShowRewardedVideoAds();
            EngineHost.Run(1f);
            // Each finished video adds 10 to the reward shown: 10 here and 20 after the last
            // video.
            Assert.Equal("10", text("txtDiamondReward"));
            Assert.False(loading.activeSelf);

            IronSource.standInFill = false;
            sample.ShowRewardedVideoAds();
            EngineHost.Run(1f);
            Assert.True(loading.activeSelf);
            EngineHost.Run(5f);
            Assert.False(loading.activeSelf);
            Assert.True(message.activeSelf);
            Assert.Equal("Error -2,Request Ads Time out", text("txtInfo"));
            Assert.Equal("10", text("txtDiamondReward"));

            // after the time-out, the next video plays once there is fill again
            IronSource.standInFill = true;
            sample.ShowRewardedVideoAds();
            EngineHost.Run(1f);
            Assert.Equal("20", text("txtDiamondReward"));
        }
    }
}

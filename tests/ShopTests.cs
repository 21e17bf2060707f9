/*
 * Exercises the shop and the free shop. It covers buying balls with diamonds, trying a ball in
 * play and buying it from the dialog that follows, getting balls and diamonds from rewarded
 * videos, and the egg balls shown while the event is enabled. Each test seeds diamonds, either in
 * preferences or through a signed-in user, boots the game, opens a shop by its button and waits a
 * second before finding items by their shown names. Ownership is read from the ball_active_N
 * preference and, for signed-in users, from the user's purchased list once it catches up.
 */
using System.Linq;
using Evvezo.Utils;
using Host;
using QuaroNor;
using QuaroNor.EasterEgg;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ShopTests : GameTest
    {
        static ItemBallSingleScript item(string ballName)
        {
            // Single fails the test when no item shows the name, or when several do.
            return Object.FindObjectsOfType<ItemBallSingleScript>().Single(i => i.ballName.text == ballName);
        }

        [Fact]
        public void aBallIsBoughtWithDiamondsThenSelected()
        {
            var user = signedIn(150, 150);
            boot();
            click("Button Shop");
            runUntil(() => find<ShopScript>() != null);
            EngineHost.Run(1f);

            click(item("Basketball").btnBuy);
            // The diamonds drop from 150 to 50 at once, so the basketball costs 100.
            Assert.Equal(50, User.main.diamonds);
            Assert.Equal(1, PlayerPrefs.GetInt("ball_active_1"));
            // The signed-in user's record updates later, so the test waits for it instead of
            // asserting at once.
            runUntil(() => user.purchasedBalls.Contains(1) && user.diamonds == 50);
            Assert.True(item("Basketball").btnSelect.activeSelf);

            item("Basketball").transform.localPosition = new Vector3(300, -400, 0);   // where the grid puts it (no layout pass here)
            click(item("Basketball").btnSelect);
            Assert.Equal(1, BallHelper.getCurrentBallId());
            // the selected ball's light emits its seeds where it is, at their own scale
            var light = item("Basketball").transform.GetChild(0).Find("LightRotate");
            EngineHost.Run(2f);
            var seed = light.GetChild(0);
            Assert.Equal((light.position, Vector3.one), (seed.position, seed.localScale));
            // The selected ball's button becomes non-interactive and the default ball's becomes
            // selectable.
            Assert.False(item("Basketball").btnSelect.GetComponent<Button>().interactable);
            Assert.True(item("Default").btnSelect.GetComponent<Button>().interactable);
        }

        [Fact]
        public void aTriedBallIsBoughtFromTheConfirmDialogAfterThePlay()
        {
            // No signed-in user here; 120 diamonds less the football's price ends at 20 after the
            // purchase.
            PlayerPrefs.SetInt("user_diamonds", 120);
            boot();
            click("Button Shop");
            runUntil(() => find<ShopScript>() != null);
            EngineHost.Run(1f);

            click(item("Football").btnTry);
            runUntil(() => find<GameManager>() != null);
            EngineHost.Run(1f);
            // A centre tap starts play; the buy dialog comes after the play, so this wait is given
            // 60 rather than the default.
            EngineHost.Tap(CENTER);
            runUntil(() => find<DialogConfirmBuy>() != null, 60);
            EngineHost.Run(1f);
            Assert.Equal("Football", find<DialogConfirmBuy>().ballName.text);
            // Trying a ball does not own it.
            Assert.Equal(0, PlayerPrefs.GetInt("ball_active_2"));

            click("Button Buy");
            runUntil(() => find<DialogConfirmBuy>() == null);
            Assert.Equal(20, User.main.diamonds);
            Assert.Equal(1, PlayerPrefs.GetInt("ball_active_2"));
            Assert.True(item("Football").btnSelect.activeSelf);
        }

        [Fact]
        public void aFreeBallIsOwnedAfterAWatchedVideoAndEggBallsAreSoldWhileTheEventRuns()
        {
            PlayerPrefs.SetInt("user_diamonds", 200);
            boot();
            // Enabled after boot but before the shop opens, so the shop is built with the egg
            // category.
            EasterEggDirector.isEnabled = true;
            click("Button Shop");
            runUntil(() => find<ShopScript>() != null);
            EngineHost.Run(1f);

            click(item("Orange").btnGetFree);
            Assert.Equal(1, PlayerPrefs.GetInt("ball_active_11"));
            // Exactly one rewarded video was shown for the free ball.
            Assert.Equal(new[] { IronSource.REWARDED_VIDEO }, IronSource.standInShown);
            Assert.True(item("Orange").btnSelect.activeSelf);

            Assert.True(find<ShopScript>().itemCategoryEgg.activeSelf);
            // Every egg ball in the list gets one grid child.
            Assert.Equal(BallHelper.eggList.Count, find<ShopScript>().gridViewItemEggs.childCount);
            click(item("Blue Egg").btnBuy);
            // 200 diamonds drop to 0, so the blue egg costs 200.
            Assert.Equal(0, User.main.diamonds);
            Assert.Equal(1, PlayerPrefs.GetInt("ball_active_102"));
        }

        [Fact]
        public void theFreeShopListsFreeBallsAndAdSongsAndGivesDiamondsForAVideo()
        {
            var user = signedIn(10, 10);
            boot();
            click("Button Free Shop");
            runUntil(() => find<FreeShop>() != null);
            EngineHost.Run(1f);

            var balls = Object.FindObjectsOfType<ItemBallSingleScript>().Select(i => i.ballName.text).OrderBy(n => n);
            // Only two balls appear in the free shop; names are sorted before comparing.
            Assert.Equal(new[] { "Orange", "Pizza" }, balls);
            var adSongs = SongData.songList.Where(s => s.type == "ads").Select(s => s.title).OrderBy(t => t).ToList();
            Assert.NotEmpty(adSongs);
            // The song holders under the free shop's group must be exactly the songs of type
            // "ads", compared sorted.
            Assert.Equal(adSongs, Object.FindObjectsOfType<SongHolder>().Where(h => h.transform.parent == find<FreeShop>().verticleGroup).Select(h => h.title.text).OrderBy(t => t));

            click("Button Get");
            // Get shows a video and adds 5, taking 10 to 15 locally before the user record
            // follows.
            Assert.Equal(15, User.main.diamonds);
            runUntil(() => user.diamonds == 15);
            // a later video not asked for by the free-diamond item gives it nothing
            AdsService.Instance.ShowRewardedVideoAds();
            EngineHost.Run(5f);
            Assert.Equal(15, User.main.diamonds);
            click(item("Pizza").btnGetFree);
            Assert.Equal(1, PlayerPrefs.GetInt("ball_active_12"));
            // Three videos so far: the free-diamond one, the one shown directly, and Pizza's.
            Assert.Equal(3, IronSource.standInShown.Count);
            runUntil(() => user.purchasedBalls.Contains(12));
        }
    }
}

using System.Linq;
using Host;
using Newtonsoft.Json.Linq;
using ParseServer;
using QuaroNor;
using QuaroNor.TwistTheBall;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // what the job tests of the result screen, the shops, the store and the ads share: a signed-in player, a button pressed by its name, the featured song played
    internal static class Play
    {
        internal static ServerUser signedIn(int diamonds)
        {
            var email = System.Guid.NewGuid().ToString("N") + "@mail.example";
            var answer = GameHost.server.call("signup", new JObject
            {
                ["username"] = Utils.Md5Sum("ruby_u_" + email), ["password"] = Utils.Md5Sum("ruby_p_" + email), ["email"] = email,
                ["providerId"] = "Facebook", ["providerUid"] = email.GetHashCode().ToString(), ["displayName"] = "Player", ["diamonds"] = diamonds
            });
            var user = GameHost.server.getUser((string)answer["user"]["objectId"]);
            PlayerPrefs.SetString("user_uid", user.objectId);
            PlayerPrefs.SetString("user_providerId", user.providerId);
            PlayerPrefs.SetString("user_providerUid", user.providerUid);
            PlayerPrefs.SetInt("user_diamonds", diamonds);
            return user;
        }

        internal static void click(string name)
        {
            Button button = null;
            Assert.True(EngineHost.RunUntil(() => (button = Object.FindObjectsOfType<Button>().LastOrDefault(b => b.name == name && b.gameObject.activeInHierarchy)) != null, 5), "no button " + name);
            button.onClick.Invoke();
        }

        // the featured song from the song book, started by one tap; the game's autoplay plays it, or the ball stops jumping after the first checkpoint (a fall)
        internal static GameManager featuredSong(bool fallAfterFirstCheckpoint = false)
        {
            GameSystem.isAutoplay = true;
            Object.FindObjectOfType<ItemNextSong>().buttonPlay.GetComponent<Button>().onClick.Invoke();
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<GameManager>() != null, 30));
            EngineHost.Run(1f);
            EngineHost.Tap(new Vector2(Screen.width / 2, Screen.height / 2));
            var game = Object.FindObjectOfType<GameManager>();
            if (fallAfterFirstCheckpoint)
            {
                Assert.True(EngineHost.RunUntil(() => game.getCheckpoint() == 1, 120));
                Object.FindObjectOfType<Player>().lockTouch();
            }
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<Summary>() != null, 120), "the song did not end");
            return game;
        }
    }

    public class SummaryTests : GameTest
    {
        [Fact]
        public void aCompletedSongGivesStarsBestScoreAndBonusDiamondsThenHome()
        {
            var user = Play.signedIn(0);
            boot();
            var game = Play.featuredSong();
            var file = GameManager.songData.file;
            int diamondsBefore = User.main.diamonds, score = find<CanvasManager>().getPoint();
            runUntil(() => find<Summary>().score.text == score.ToString() && find<Summary>().buttonHome.gameObject.activeInHierarchy);

            Assert.Equal(3, game.getCheckpoint());
            Assert.Equal(3, User.main.stars);
            Assert.Equal(score, Score.loadBestScore(file));
            Assert.Equal(score.ToString(), find<Summary>().score.text);
            // 3 stars, a new best score and a new star
            Assert.Equal(diamondsBefore + 5, User.main.diamonds);
            runUntil(() => user.diamonds == User.main.diamonds && GameHost.server.records(user.objectId).Count == 1);
            Assert.Equal((score, 3), (GameHost.server.records(user.objectId)[0].score, GameHost.server.records(user.objectId)[0].stars));

            Play.click("Button Home");
            runUntil(() => find<Songbook>() != null && find<Summary>() == null && find<GameManager>() == null);
        }

        [Fact]
        public void aFallAfterACheckpointContinuesWithDiamondsAndThePlayResumes()
        {
            var user = Play.signedIn(30);
            boot();
            var game = Play.featuredSong(fallAfterFirstCheckpoint: true);
            Assert.Equal(1, game.getCheckpoint());
            runUntil(() => find<Summary>().uiState1.activeSelf && find<Summary>().btnContinueDiamond.activeInHierarchy);
            int diamonds = User.main.diamonds;
            Assert.Equal("-" + Diamond.diamondNeedToContinue, find<Summary>().btnContinueDiamond.transform.Find("Price/Text").GetComponent<Text>().text);

            Play.click("Button Continue Diamond");
            runUntil(() => find<Summary>() == null);
            Assert.Equal(diamonds - 10, User.main.diamonds);
            Assert.Equal(20, Diamond.diamondNeedToContinue);
            Assert.Equal(1, game.timeContinue);
            runUntil(() => user.diamonds == diamonds - 10);
            EngineHost.Run(3f);
            EngineHost.Tap(new Vector2(Screen.width / 2, Screen.height / 2));
            runUntil(() => GameManager.isPlaying, 5);
        }

        [Fact]
        public void theResultScreenDoublesTheBonusByAVideoOnceSharesAndRestarts()
        {
            NativeShare.shares.Clear();
            boot();
            var game = Play.featuredSong();
            int before = User.main.diamonds;
            runUntil(() => User.main.diamonds > before && find<Summary>().btnDoubleBonus.activeInHierarchy);
            int bonus = User.main.diamonds - before;

            Play.click("Button Double Bonus");
            runUntil(() => !find<Summary>().btnDoubleBonus.activeSelf);
            Assert.Equal(before + 2 * bonus, User.main.diamonds);
            Assert.Equal(new[] { IronSource.REWARDED_VIDEO }, IronSource.standInShown);

            Play.click("Button Share");
            runUntil(() => NativeShare.shares.Count == 1);
            Assert.Contains(GameManager.songData.title, NativeShare.shares[0].Key);

            Play.click("Button Restart");
            runUntil(() => find<Summary>() == null);
            Assert.Equal(0, game.getCheckpoint());
            Assert.Equal(before + 2 * bonus, User.main.diamonds);
        }

        [Fact]
        public void withoutTheContinuePriceTheStoreOpensAndAnApprovedPackPaysTheContinue()
        {
            PlayerPrefs.SetInt("user_diamonds", 5);
            boot();
            var game = Play.featuredSong(fallAfterFirstCheckpoint: true);
            int diamonds = User.main.diamonds;
            Play.click("Button Continue Diamond");
            runUntil(() => find<ItemBuyDiamond>() != null);
            Assert.Equal(diamonds, User.main.diamonds);
            Assert.True(DialogDiamondStoreScript.openOnContinue);

            StandInStore.approve(Constant.ANDROID_APP_ID + ".diamondpack.100");
            find<ItemBuyDiamond>().GetComponentInChildren<Button>().onClick.Invoke();
            runUntil(() => find<Summary>() == null && find<DialogDiamondStoreScript>() == null);
            Assert.Equal(diamonds + 100 - 10, User.main.diamonds);
            Assert.Equal((1, 20), (game.timeContinue, Diamond.diamondNeedToContinue));
        }
    }
}

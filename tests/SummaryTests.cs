/*
 * Checks the result screen that follows a song: stars, best score and bonus diamonds, the record
 * saved to the server, doubling the bonus with a rewarded video, sharing, restart and home. It
 * also covers continuing with diamonds when the balance is too small, which opens the diamond
 * store and pays the continue after an approved pack. Each test starts a song with featuredSong
 * and waits with runUntil until the game reaches the state it checks.
 */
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
    public class SummaryTests : GameTest
    {
        [Fact]
        public void aCompletedSongGivesStarsBestScoreAndBonusDiamondsThenHome()
        {
            var user = signedIn(0, 0);
            boot();
            featuredSong();
            var file = GameManager.songData.file;
            // Balance and score are captured before the summary settles, so the bonus and the
            // displayed score can be compared against them.
            int diamondsBefore = User.main.diamonds, score = find<CanvasManager>().getPoint();
            runUntil(() => find<Summary>().score.text == score.ToString() && find<Summary>().buttonHome.gameObject.activeInHierarchy);

            Assert.Equal(3, User.main.stars);
            Assert.Equal(3, Score.loadBestStars(file));
            Assert.Equal(score, Score.loadBestScore(file));
            Assert.Equal(score.ToString(), find<Summary>().score.text);
            // 3 stars, a new best score and a new star
            Assert.Equal(diamondsBefore + 5, User.main.diamonds);
            // After five seconds the reward label shows the same +5 that was added to the balance.
            EngineHost.Run(5f);
            Assert.Equal("+5", find<Summary>().transformDiamondReward.GetComponentInChildren<Text>().text);
            // Waits for the synced balance and for one server record, which must hold the run's
            // score and 3 stars.
            runUntil(() => user.diamonds == User.main.diamonds && GameHost.server.records(user.objectId).Count == 1);
            Assert.Equal((score, 3), (GameHost.server.records(user.objectId)[0].score, GameHost.server.records(user.objectId)[0].stars));

            click("Button Home");
            // Home leaves the song entirely: the Songbook is back and neither Summary nor
            // GameManager remains.
            runUntil(() => find<Songbook>() != null && find<Summary>() == null && find<GameManager>() == null);
        }

        [Fact]
        public void theResultScreenDoublesTheBonusByAVideoOnceSharesAndRestarts()
        {
            boot();
            // a replay of a song with 3 stars and a best score of 10: the bonus is the 3 stars and the new best, shown as given
            Score.saveBestStars("encrypted/Emotional EDM", 3);
            Score.checkToSaveScore("encrypted/Emotional EDM", 10);
            var game = featuredSong();
            int before = User.main.diamonds;
            // Waits until the bonus has been paid and the double-bonus button is shown.
            runUntil(() => User.main.diamonds > before && find<Summary>().btnDoubleBonus.activeInHierarchy);
            int bonus = User.main.diamonds - before;
            // This is one less than the +5 in the first test, because the 3 stars were already
            // saved and are not new.
            Assert.Equal(4, bonus);
            EngineHost.Run(5f);
            Assert.Equal("+4", find<Summary>().transformDiamondReward.GetComponentInChildren<Text>().text);

            click("Button Double Bonus");
            // The button hides itself after the video, and the doubling pays the bonus again: with
            // a bonus of 4, the balance becomes before + 8.
            runUntil(() => !find<Summary>().btnDoubleBonus.activeSelf);
            Assert.Equal(before + 2 * bonus, User.main.diamonds);
            Assert.Equal(new[] { IronSource.REWARDED_VIDEO }, IronSource.standInShown);

            click("Button Share");
            runUntil(() => NativeShare.shares.Count == 1);
            // The shared text must contain the song title.
            Assert.Contains(GameManager.songData.title, NativeShare.shares[0].Key);

            click("Button Restart");
            runUntil(() => find<Summary>() == null);
            // Restart resets the checkpoint to 0 and pays no further bonus.
            Assert.Equal(0, game.getCheckpoint());
            Assert.Equal(before + 2 * bonus, User.main.diamonds);
        }

        [Fact]
        public void withoutTheContinuePriceTheStoreOpensAndAnApprovedPackPaysTheContinue()
        {
            // Five diamonds is below the continue price of 10, so the continue button opens the
            // store instead of paying.
            PlayerPrefs.SetInt("user_diamonds", 5);
            boot();
            var game = featuredSong(fallAfterFirstCheckpoint: true);
            int diamonds = User.main.diamonds;
            click("Button Continue Diamond");
            runUntil(() => find<ItemBuyDiamond>() != null);
            // Nothing is charged when the store opens, and openOnContinue marks that it was opened
            // for a continue.
            Assert.Equal(diamonds, User.main.diamonds);
            Assert.True(DialogDiamondStoreScript.openOnContinue);

            StandInStore.approve(Constant.ANDROID_APP_ID + ".diamondpack.100");
            find<ItemBuyDiamond>().GetComponentInChildren<Button>().onClick.Invoke();
            runUntil(() => find<Summary>() == null && find<DialogDiamondStoreScript>() == null);
            // With 5 diamonds, the pack and the continue give 5 + 100 − 10 = 95. One continue is
            // used, and the next one costs 20.
            Assert.Equal(diamonds + 100 - 10, User.main.diamonds);
            Assert.Equal((1, 20), (game.timeContinue, Diamond.diamondNeedToContinue));
        }
    }
}

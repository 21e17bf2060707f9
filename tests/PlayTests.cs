/*
 * Drives songs from the song book to the result screen and checks play: platforms, jumps, score,
 * combos, checkpoints, endless mode, the tutorial, the expansion settings panel, background
 * effects, and the result screen's rewards and continue flow. Play starts through GameTest's
 * playFeaturedSong or startPlay. tapUntil taps like a player, and Kit.get reads values the tests
 * cannot reach directly. Most tests wait for Summary, the result screen, then run a few seconds
 * more so it settles before the checks.
 */
using System;
using System.Linq;
using Host;
using QuaroNor;
using QuaroNor.TwistTheBall;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PlayTests : GameTest
    {
        const string SONG = "encrypted/Emotional EDM";

        static GameManager gameManager => find<GameManager>();
        static int score => find<CanvasManager>().getPoint();

        // a player's thumb: one tap per platform, when the ground just ahead of the ball ends
        internal static bool tapUntil(Func<bool> until, float seconds)
        {
            // LOOK_AHEAD is how far ahead of the ball the ground is probed, and REACH is how far
            // down the ray looks for it.
            const float LOOK_AHEAD = 0.5f, REACH = 10f;
            var player = find<Player>();
            // tappedOn holds the index of the platform last tapped on. It starts at -1, so the
            // first platform can be tapped, and it stops a second tap on the same platform.
            int tappedOn = -1;
            return EngineHost.RunUntil(() =>
            {
                var ball = player.transform;
                int on = player.getCurrentPlatformIndex();
                // A tap is given only once play has started, on a platform not yet tapped, with
                // the ball on the ground and no collider within 10 units below a point half a unit
                // ahead, meaning the platform's edge has been reached.
                if (player.isStarted && on != tappedOn && !(bool)Kit.get(player, "isJumping")
                    && Physics.RaycastAll(ball.position + Vector3.forward * LOOK_AHEAD, ball.TransformDirection(Vector3.down), REACH).Length == 0)
                {
                    tappedOn = on;
                    EngineHost.Tap(CENTER);
                }
                // The condition is checked on every frame, after any tap. RunUntil's result is
                // true if until held within seconds and false on a timeout.
                return until();
            }, seconds);
        }

        static Summary summary => find<Summary>();

        [Fact]
        public void autoplayedSongBuildsPlatformsJumpsScoresCombosAndCheckpointsToItsCompletion()
        {
            boot();
            // With autoplay on and a diamond ratio of 100, the platforms carry diamonds, so the
            // diamond count can rise during play.
            var manager = playFeaturedSong(true, 100f);
            Assert.Equal((Vector3)CENTER, Kit.get(find<CanvasManager>(), "worldSize"));   // half the screen's world size: the canvas camera shows one world unit a pixel
            int topCombo = 0, diamondsInPlay = 0, cubesAhead = 0;
            Transform cubes = GameObject.Find("BgCubeGroup").transform, ball = find<Player>().transform;
            // The loop samples every frame until the result screen appears. It keeps the highest
            // combo seen, plus the diamond count and the cubes ahead from the last frame before
            // the screen.
            runUntil(() =>
            {
                topCombo = Math.Max(topCombo, manager.comboLevel);
                diamondsInPlay = User.main.diamonds;
                cubesAhead = Enumerable.Range(0, cubes.childCount).Select(cubes.GetChild).Count(cube => cube.gameObject.activeSelf && cube.position.z > ball.position.z);
                return summary != null;
            }, 60f);
            int final = score;

            int notes = manager.mainTrack.notes.Count;
            // Every note index from 0 to notes-1 must map to at least one platform. Mapped values
            // at or above the note count are left out before comparing.
            Assert.Equal(Enumerable.Range(0, notes), manager.platformNoteMapping.Values.Where(note => note < notes).Distinct().OrderBy(note => note));
            Assert.Equal(3, manager.getCheckpoint());
            Assert.Equal(3, topCombo);
            // For example, a song of 100 notes must end above 200 points.
            Assert.True(final > notes * 2, "perfect landings score more than one point a jump: " + final);
            Assert.True(diamondsInPlay > 0, "diamonds collected in play");
            Assert.True(cubesAhead > 0, "galaxy cubes keep coming ahead of the ball to the song's end");
            // At most bgCubeNumber+1 cubes may exist after the whole song, so passed cubes must be
            // moved ahead rather than made anew.
            Assert.True(cubes.childCount <= GameManager.bgCubeNumber + 1, "passed cubes are reused: " + cubes.childCount);
        }

        [Fact]
        public void withoutTapsTheBallFallsAtTheEndOfTheFirstPlatformAndTheGameEnds()
        {
            boot();
            var manager = playFeaturedSong(false);
            runUntil(() => summary != null, 20f);
            EngineHost.Run(3f);

            Assert.False(GameManager.isPlaying);
            Assert.Equal(0, manager.getCheckpoint());
            // Without a checkpoint the result screen goes straight to uiState2. Nothing is saved:
            // best stars and the user's stars stay at 0.
            Assert.True(summary.uiState2.activeSelf, "no checkpoint: straight to the result");
            Assert.Equal(0, Score.loadBestStars(SONG));
            Assert.Equal(0, User.main.stars);
        }

        [Fact]
        public void endlessModeRunsOnTheEndlessSongsUntilAFallThenKeepsTheBestScore()
        {
            // A best of 1 is saved before boot, so the endless holder must show "1", and any
            // higher score reached must count as a new record.
            Score.checkToSaveScore(SongData.END_LESS, 1);
            boot();
            Assert.Equal("1", find<SongHolderEndless>().textBestScore.text);
            find<SongHolderEndless>().GetComponentInChildren<Button>().onClick.Invoke();
            var manager = startPlay();
            // Taps must keep the ball alive for all 14 seconds, so tapUntil has to time out and
            // return false. After that no taps come, and the ball falls within 10 seconds.
            Assert.False(tapUntil(() => summary != null, 14f), "the ball fell while the player tapped");
            // Platform count and score are read when tapping stops, before the fall.
            int platforms = (int)Kit.get(manager, "spawnCount"), reached = score;
            runUntil(() => summary != null, 10f);
            EngineHost.Run(3f);

            Assert.Equal(GameManager.MODE_ENDLESS, GameManager.getGameMode());
            Assert.Equal(SongData.END_LESS, GameManager.songData.file);
            Assert.True(platforms > 15, "platforms kept coming: " + platforms);
            Assert.True(reached > 0);
            Assert.Equal("Game Over", summary.songTitle.text);
            Assert.Equal(score, Score.loadBestScore(SongData.END_LESS));
            Assert.True(summary.endlessModeUi.newRecord.activeSelf);
        }

        [Fact]
        public void theFirstSongShowsTheTutorialOnceThenMarksItSeen()
        {
            boot();
            // The first-play flag is cleared as soon as play starts, while the tutorial is still
            // to come.
            Assert.True(Utils.isPlayInTheFirstTime());
            playFeaturedSong(true);
            Assert.False(Utils.isPlayInTheFirstTime());
            runUntil(() => find<TutorialController>() != null, 10f);
            Assert.Equal(find<CanvasManager>().transform, find<TutorialController>().transform.parent);
            // The method group itself is the condition. After it turns true, the tutorial object
            // must be gone within 3 seconds.
            runUntil(TutorialController.launchedTutorial, 15f);
            EngineHost.Run(3f);
            Assert.Null(find<TutorialController>());
        }

        [Fact]
        public void expansionSettingsTuneTheGameAndKeepTheirValues()
        {
            boot();
            GameSystem.isAutoplay = false;
            find<ItemNextSong>().buttonPlay.GetComponent<Button>().onClick.Invoke();
            runUntil(() => gameManager != null);
            var manager = gameManager;
            SceneManager.LoadSceneAsync(ExpansionSettingsScene.NAME, LoadSceneMode.Additive);
            runUntil(() => find<ExpansionSettings>() != null);
            EngineHost.Run(1f);
            var panel = find<ExpansionSettings>();
            // Before any change, head length shows as "1.0".
            Assert.Equal("1.0", panel.textHeadLength.text);

            // Sliders and toggles act on the running GameManager at once. After the by-time toggle
            // is set, the manager's by-platform flag reads false, as the tuple below checks.
            panel.sliderHeadLength.value = 2.5f;
            panel.sliderBasicLength.value = 0.5f;
            panel.toggleDecrementByTimeTail.isOn = true;
            float ballBefore = find<Player>().getBallSize();
            panel.sliderBallSize.value = 50f;
            Assert.Equal((2.5f, 0.5f, false), (manager.headLength, manager.basicLength, manager.tailExpansionDecreaseByPlatform));
            Assert.True(find<Player>().getBallSize() > ballBefore, "a bigger ball");
            Assert.Equal("2.5", panel.textHeadLength.text);

            // Closing the panel saves its values to PlayerPrefs, and reopening it must read the
            // same values back.
            click(panel.transform.Find("Root/ButtonClose").gameObject);
            runUntil(() => find<ExpansionSettings>() == null);
            Assert.Equal(2.5f, PlayerPrefs.GetFloat("headLength"));
            Assert.Equal(1, PlayerPrefs.GetInt("tailExpansionDecreaseByPlatform"));

            SceneManager.LoadSceneAsync(ExpansionSettingsScene.NAME, LoadSceneMode.Additive);
            runUntil(() => find<ExpansionSettings>() != null);
            EngineHost.Run(1f);
            panel = find<ExpansionSettings>();
            Assert.Equal((2.5f, 50f, true, false), (panel.sliderHeadLength.value, panel.sliderBallSize.value, panel.toggleDecrementByTimeTail.isOn, panel.toggleDecrementByPlatformTail.isOn));
        }

        [Fact]
        public void backgroundEffectsLiveAndMove()
        {
            boot();
            var gradient = GradientController.instance;
            // The starlight group must hold between 10 and 19 stars.
            Assert.InRange(gradient.starlightGroup.childCount, 10, 19);
            var blinker = find<StarBlinker>().transform;
            var disc = find<ItemNextSong>().disc;
            Vector3 blinkerScale = blinker.localScale, discAngles = disc.eulerAngles;
            runUntil(() => gradient.meteorGroup.childCount > 0, 21f);
            var tail = gradient.meteorGroup.GetChild(0).GetChild(0);
            // The null check lets the wait end if the meteor is destroyed before its tail's x
            // turns negative.
            runUntil(() => tail == null || tail.localPosition.x < 0, 21f);
            Assert.NotEqual(blinkerScale, blinker.localScale);
            Assert.NotEqual(discAngles, disc.eulerAngles);

            // a reset before any play's colour, then the timed change to an out-of-game colour: the colour it is at follows the background
            gradient.resetBackgroundColor();
            gradient.setColorOutGame(1f);
            EngineHost.Run(1.5f);
            var top = gradient.gameBackground.material.GetColor("_TopColor");
            Assert.Equal(top, gradient.getCurrentColor().top);
            playFeaturedSong(false);
            EngineHost.Run(1f);
            Assert.NotEqual(top, gradient.gameBackground.material.GetColor("_TopColor"));
            var cubes = GameObject.Find("BgCubeGroup").transform;
            Assert.True(cubes.childCount > GameManager.bgCubeNumber, "galaxy cubes");
            var parent = find<Player>().transform.parent;
            // Each active cube must lie 0 to 60 units ahead of the player's parent along z.
            Assert.All(Enumerable.Range(0, cubes.childCount).Select(cubes.GetChild).Where(cube => cube.gameObject.activeSelf), cube => Assert.InRange(cube.position.z - parent.position.z, 0f, 60f));
            float z = parent.position.z;
            EngineHost.Run(2f);
            Assert.True(parent.position.z > z + 5f, "the ball runs through them");
        }

        // a second combo greeting within the first one's time stays its own full time
        [Fact]
        public void aSecondComboGreetingStaysItsFullTime()
        {
            boot();
            find<ItemNextSong>().buttonPlay.GetComponent<Button>().onClick.Invoke();
            runUntil(() => find<ComboDirector>() != null);
            var canvas = find<CanvasManager>();
            canvas.onComboChange(2);
            EngineHost.Run(1f);
            // The greeting for 3 comes one second after the one for 2. It must still show 1.5
            // seconds later, when the first greeting's time has already passed.
            canvas.onComboChange(3);
            EngineHost.Run(1.5f);
            Assert.True(find<ComboDirector>().comboGreeting.gameObject.activeSelf);
        }

        // taps until the first checkpoint, then none: the ball falls and the result screen offers to continue
        static void fallAfterTheFirstCheckpoint()
        {
            playFeaturedSong(false);
            Assert.True(tapUntil(() => gameManager.getCheckpoint() == 1, 30f), "the first checkpoint");
            runUntil(() => summary != null && summary.uiState1.activeSelf, 15f);
            EngineHost.Run(1f);
        }

        // one star and a score under the best of a song with 2 stars: nothing is lowered, and the bonus shown and given is the one star
        [Fact]
        public void starsAndBestScoreRiseOnlyWhenBeatenAndBonusDiamondsFollow()
        {
            // Best stars of 2 and a best score of 100000 are saved before boot, so this play
            // cannot beat either of them.
            Score.saveBestStars(SONG, 2);
            PlayerPrefs.SetInt(Score.PREFS_BEST_SCORE + SONG, 100000);
            boot();
            int diamonds = User.main.diamonds;
            fallAfterTheFirstCheckpoint();
            click(summary.btnNoThanks);
            EngineHost.Run(5f);

            Assert.True(score > 0);
            Assert.Equal((2, 100000, 2), (Score.loadBestStars(SONG), Score.loadBestScore(SONG), User.main.stars));
            Assert.Equal(diamonds + 1, User.main.diamonds);
            Assert.Equal("+1", summary.transformDiamondReward.GetComponentInChildren<Text>().text);
        }

        [Fact]
        public void aContinueCostsDiamondsAndDoublesItsPriceUntilARestart()
        {
            // The account holds 100 diamonds on both the server and the device, so the server's
            // drop to 90 can be checked.
            var user = signedIn(100, 100);
            boot();
            fallAfterTheFirstCheckpoint();
            Assert.EndsWith("10", summary.btnContinueDiamond.GetComponentsInChildren<Text>().Last().text);
            click(summary.btnContinueDiamond);
            click(summary.btnContinueDiamond);   // a quick second tap pays nothing more
            runUntil(() => summary == null, 10f);
            // One continue takes 10 of the 100 diamonds, raises the next price to 20 and counts
            // one continue. The server account then follows to 90.
            Assert.Equal((90, 20, 1), (User.main.diamonds, Diamond.diamondNeedToContinue, gameManager.timeContinue));
            runUntil(() => user.diamonds == 90);

            EngineHost.Run(2f);
            // One tap resumes play. Without further taps the ball falls again, and the offer now
            // shows the price of 20.
            EngineHost.Tap(CENTER);
            runUntil(() => summary != null && summary.uiState1.activeSelf, 30f);
            EngineHost.Run(1f);
            Assert.EndsWith("20", summary.btnContinueDiamond.GetComponentsInChildren<Text>().Last().text);
            // No Thanks and then the continue button restart the song, which puts the price back
            // to 10.
            click(summary.btnNoThanks);
            EngineHost.Run(3f);
            click(summary.btnContinue.gameObject);
            runUntil(() => summary == null, 10f);
            Assert.Equal(10, Diamond.diamondNeedToContinue);
        }
    }
}

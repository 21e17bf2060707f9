// Every test starts from a clean engine, PlayerPrefs and game state, with the host's scenes registered; tests share the engine, so none runs in parallel.
using System;
using System.Linq;
using Host;
using Newtonsoft.Json.Linq;
using ParseServer;
using QuaroNor;
using QuaroNor.TwistTheBall;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public abstract class GameTest : IDisposable
    {
        /// <summary>
        /// Computed once from Screen, when the class is first used.
        /// </summary>
        protected static readonly Vector2 CENTER = new Vector2(Screen.width / 2, Screen.height / 2);

        protected GameTest()
        {
            // Each test sets up the host from scratch.
            GameHost.setUp();
        }

        public void Dispose()
        {
            // This resets the shared engine so the next test starts clean.
            EngineHost.Reset();
        }

        protected static void boot()
        {
            // The failure message lists the engine's errors.
            Assert.True(GameHost.boot(), "the song book did not come up: " + string.Join("\n", EngineHost.errors));
        }

        protected static void runUntil(Func<bool> condition, float seconds = 30f)
        {
            Assert.True(EngineHost.RunUntil(condition, seconds), "timed out");
        }

        protected static T find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        // a server account, made as the game's sign-up makes one
        protected static ServerUser serverUser(int diamonds, string email = null)
        {
            // A fresh email per call keeps accounts from colliding.
            email = email ?? Guid.NewGuid().ToString("N") + "@mail.example";
            var answer = GameHost.server.call("signup", new JObject
            {
                ["username"] = Utils.Md5Sum("ruby_u_" + email), ["password"] = Utils.Md5Sum("ruby_p_" + email), ["email"] = email,
                ["providerId"] = "Facebook", ["providerUid"] = email.GetHashCode().ToString(), ["displayName"] = "Server Player", ["diamonds"] = diamonds
            });
            return GameHost.server.getUser((string)answer["user"]["objectId"]);
        }

        // the device signed in to a server account, as the game keeps it
        protected static ServerUser signedIn(int serverDiamonds, int localDiamonds)
        {
            var user = serverUser(serverDiamonds);
            // These keys make the boot treat the device as signed in. Local diamonds may differ
            // from the server's.
            PlayerPrefs.SetString("user_uid", user.objectId);
            PlayerPrefs.SetString("user_providerId", user.providerId);
            PlayerPrefs.SetString("user_providerUid", user.providerUid);
            PlayerPrefs.SetInt("user_diamonds", localDiamonds);
            return user;
        }

        // the shown button of that name, once it is there
        protected static Button button(string name)
        {
            Button button = null;
            // Among several active buttons with the name, the last found is used. The wait gives
            // up after 5 seconds.
            Assert.True(EngineHost.RunUntil(() => (button = UnityEngine.Object.FindObjectsOfType<Button>().LastOrDefault(b => b.name == name && b.gameObject.activeInHierarchy)) != null, 5), "no button " + name);
            return button;
        }

        protected static void click(string name)
        {
            button(name).onClick.Invoke();
        }

        protected static void click(GameObject button)
        {
            Assert.True(button.activeInHierarchy, button.name + " is hidden");
            button.GetComponent<Button>().onClick.Invoke();
        }

        // the featured song's play button, then the tap that starts the ball
        protected static GameManager playFeaturedSong(bool autoplay, float diamondRatio = 0f)
        {
            GameSystem.isAutoplay = autoplay;
            find<ItemNextSong>().buttonPlay.GetComponent<Button>().onClick.Invoke();
            return startPlay(diamondRatio);
        }

        // diamonds on the platforms come by chance: the test sets the chance before the first platform
        protected static GameManager startPlay(float diamondRatio = 0f)
        {
            runUntil(() => find<GameManager>() != null);
            // This must be set before the tap, as the platforms come after it.
            find<GameManager>().RATIO_DIAMOND = diamondRatio;
            EngineHost.Run(1f);
            EngineHost.Tap(CENTER);
            return find<GameManager>();
        }

        // the featured song from the song book, started by one tap; the game's autoplay plays it, or the ball stops jumping after the first checkpoint (a fall)
        protected static GameManager featuredSong(bool fallAfterFirstCheckpoint = false)
        {
            var game = playFeaturedSong(true);
            if (fallAfterFirstCheckpoint)
            {
                runUntil(() => game.getCheckpoint() == 1, 120);
                // With touch locked, autoplay no longer makes the ball jump, so it falls.
                find<Player>().lockTouch();
            }
            Assert.True(EngineHost.RunUntil(() => find<Summary>() != null, 120), "the song did not end");
            return game;
        }
    }
}

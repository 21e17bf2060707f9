// The host's entry: starts the game and plays a short scripted session, printing what the player would see.
using System;
using System.Linq;
using QuaroNor;
using QuaroNor.TwistTheBall;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Program plays one scripted session and returns 0 when every step reaches its screen, or 1
    /// through fail, which prints the step and every error EngineHost collected.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Timeouts handed to RunUntil: 120 for a whole song to reach its result, 30 for each
        /// screen change.
        /// </summary>
        const float SONG_TIMEOUT = 120f;
        const float SCREEN_TIMEOUT = 30f;

        public static int Main(string[] args)
        {
            // setUp has to come first: boot runs the type initialisers setUp gathered and loads
            // the boot scene that setUp registered.
            GameHost.setUp();
            if (!GameHost.boot()) return fail("the song book did not come up");
            EngineHost.Run(1f);

            Console.WriteLine("== Song book: " + User.main.stars + " stars, " + User.main.diamonds + " diamonds");
            // Each song is labelled by which of its buttons is active, checked in order: play
            // first, then watch-ad, and otherwise locked behind stars.
            foreach (var holder in Object.FindObjectsOfType<SongHolder>())
                Console.WriteLine("  " + holder.title.text + (holder.buttonPlay.activeSelf ? "  [play]" : holder.btnWatchAds.activeSelf ? "  [locked: watch an ad]" : "  [locked: stars]"));
            var nextSong = Object.FindObjectOfType<ItemNextSong>();
            Console.WriteLine("== Featured song: " + nextSong.title.text);

            // the game's own autoplay plays the song once the player taps to start
            GameSystem.isAutoplay = true;
            nextSong.buttonPlay.GetComponent<Button>().onClick.Invoke();
            if (!EngineHost.RunUntil(() => Object.FindObjectOfType<GameManager>() != null, SCREEN_TIMEOUT)) return fail("the song did not load");
            EngineHost.Run(1f);
            Console.WriteLine("== Playing " + GameManager.songData.title + ": one tap to start");
            // The single tap lands at the centre of the screen; autoplay, switched on above, plays
            // the rest.
            EngineHost.Tap(new Vector2(Screen.width / 2, Screen.height / 2));
            if (!EngineHost.RunUntil(() => Object.FindObjectOfType<Summary>() != null, SONG_TIMEOUT)) return fail("the song did not reach its end");
            // Five more seconds run after the result screen appears, before its texts and the
            // saved best stars are read.
            EngineHost.Run(5f);

            var summary = Object.FindObjectOfType<Summary>();
            Console.WriteLine("== Result: " + summary.songTitle.text + ", score " + summary.score.text + ", " + Score.loadBestStars(GameManager.songData.file) + " stars, " + User.main.diamonds + " diamonds");
            summary.buttonHome.GetComponent<Button>().onClick.Invoke();
            // Home counts as reached only when a Songbook exists and no Summary is left, so a song
            // book still present under the result screen does not pass.
            if (!EngineHost.RunUntil(() => Object.FindObjectOfType<Songbook>() != null && Object.FindObjectOfType<Summary>() == null, SCREEN_TIMEOUT)) return fail("home did not open the song book");
            Console.WriteLine("== Home: song book, " + User.main.stars + " stars");
            GameHost.server.stop();
            return 0;
        }

        static int fail(string message)
        {
            Console.WriteLine("FAILED: " + message);
            foreach (var error in EngineHost.errors) Console.WriteLine("  " + error);
            return 1;
        }
    }
}

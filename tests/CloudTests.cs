/*
 * Checks the game's cloud calls against GameHost.server. Diamond changes that fail add up under
 * the PlayerPrefs key ATTL_update_diamond and are sent again by ParseClient.tryToExecuteATTLs or
 * at the next boot. A change the server refuses zeroes the local diamonds and is dropped. Song and
 * product lists from the server replace the kept ones, sorted, and are stored back.
 */
using System;
using System.Linq;
using Host;
using Newtonsoft.Json.Linq;
using ParseServer;
using QuaroNor;
using QuaroNor.Parse;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CloudTests : GameTest
    {
        [Fact]
        public void cloudCallsReachTheServerAndTheirAnswersAreKept()
        {
            // Both counts start at 50 here, so taking 20 leaves 30 on the server and locally.
            var user = signedIn(50, 50);
            boot();
            // Waits for boot's fetches to land: three products with the second worth 500, and the
            // server's song.
            runUntil(() => IAPDiaMondManager.products.Count == 3 && IAPDiaMondManager.products[1].value == 500 && SongData.songList.Any(s => s.songId == "server_song_1"));

            Diamond.updateUserDiamond(-20);
            // These are two records for one song, but only one is kept, with the better 900 and 2
            // stars, both on the server and as the local best.
            ParseClient.updateNewSongRecord("encrypted/EDM Party", 900, 2);
            ParseClient.updateNewSongRecord("encrypted/EDM Party", 500, 1);
            ParseClient.addPurchasedBall(3);
            ParseClient.addUnlockedSong("Epic Dubstep Sport");
            ParseClient.updateUserAchievement("first_purchase", 1, true);
            ParseClient.updateUserCountry("VN");
            LanguageResponse languages = null;
            ParseClient.getLanguageRevision(answer => languages = answer);
            runUntil(() => languages != null && user.country == "VN" && user.achievements.ContainsKey("first_purchase") && PlayerPrefs.GetInt("ball_active_3") == 1);

            Assert.Equal(30, user.diamonds);
            Assert.Equal(30, User.main.diamonds);
            var record = Assert.Single(GameHost.server.records(user.objectId));
            Assert.Equal((900, 2), (record.score, record.stars));
            Assert.Equal(900, Score.loadBestScore("encrypted/EDM Party"));
            Assert.Equal(2, Score.loadBestStars("encrypted/EDM Party"));
            Assert.Equal(new[] { 3 }, user.purchasedBalls);
            Assert.True(SongHelper.isUnlockedByWatchingAds("Epic Dubstep Sport"));
            Assert.True(user.achievements["first_purchase"].s);
            Assert.Equal("EN", languages.result.Single().languageCode);
            Assert.StartsWith(GameHost.server.baseUrl, languages.result[0].file.url);
        }

        [Fact]
        public void refusedDiamondChangeZeroesTheLocalDiamondsAndIsNotRetried()
        {
            // Taking 20 from the server's 5 is refused: the server keeps 5, the local count is set
            // to 0 and nothing is left pending.
            var user = signedIn(5, 30);
            boot();
            int calls = GameHost.server.calls.Count;
            Diamond.updateUserDiamond(-20);
            runUntil(() => User.main.diamonds == 0);
            ParseClient.tryToExecuteATTLs();
            EngineHost.Run(1);
            Assert.Equal(5, user.diamonds);
            Assert.Equal(0, PlayerPrefs.GetInt("ATTL_update_diamond", 0));
            Assert.Equal(1, GameHost.server.calls.Skip(calls).Count(c => c == "updateUserDiamond"));
        }

        [Fact]
        public void failedDiamondChangeStaysPendingAndIsRetried()
        {
            // Both counts start at 5. With the id changed, both changes fail, so the local count
            // goes 5 + 15 − 3 = 17 while the server stays at 5 and 12 is kept pending.
            var user = signedIn(5, 5);
            boot();
            string uid = User.main.id;
            User.main.id = "lost-connection";
            Diamond.updateUserDiamond(15);
            Diamond.updateUserDiamond(-3);
            runUntil(() => PlayerPrefs.GetInt("ATTL_update_diamond", 0) == 12);
            Assert.Equal(17, User.main.diamonds);
            Assert.Equal(5, user.diamonds);

            // With the id back, the retry sends the pending 12: the server goes 5 + 12 = 17 and
            // the key drops to 0.
            User.main.id = uid;
            ParseClient.tryToExecuteATTLs();
            runUntil(() => PlayerPrefs.GetInt("ATTL_update_diamond", -1) == 0);
            Assert.Equal(17, user.diamonds);
            Assert.Equal(17, User.main.diamonds);
        }

        [Fact]
        public void aDiamondChangeLeftPendingIsSentAtTheNextStart()
        {
            var user = signedIn(5, 17);
            // A pending 12 is left from an earlier run, and boot sends it, so the server's 5
            // becomes 17, matching the local count.
            PlayerPrefs.SetInt("ATTL_update_diamond", 12);
            boot();
            runUntil(() => PlayerPrefs.GetInt("ATTL_update_diamond", -1) == 0);
            Assert.Equal(17, user.diamonds);
            Assert.Equal(17, User.main.diamonds);
        }

        [Fact]
        public void serverSongsReplaceOlderServerSongsAndTheListIsSortedByStars()
        {
            // A server song kept from before, with revision 1, is loaded into the song list first,
            // so the test can see it go once the server's list arrives.
            PlayerPrefs.SetString("song_list_from_server", "{\"result\":[{\"songId\":\"old_song\",\"title\":\"Old\",\"urlTrack\":\"old.mid\",\"urlAudio\":\"old.wav\",\"starsToUnlock\":1,\"type\":\"stars\",\"revision\":1}]}");
            SongData.buildSongList();
            Assert.Contains(SongData.songList, s => s.songId == "old_song");
            boot();
            runUntil(() => SongData.songList.Any(s => s.songId == "server_song_1"));

            Assert.DoesNotContain(SongData.songList, s => s.songId == "old_song" || s.songId == "server_song_2");
            Assert.Equal(6, SongData.songList.Count(s => s.revision == SongData.LOCAL_SONG_REVISION));
            var stars = SongData.songList.Select(s => s.starsToUnlock).ToList();
            // The list is compared with a stable sort of itself, so stars must never fall from one
            // song to the next.
            Assert.Equal(stars.OrderBy(s => s), stars);
            var song = SongData.songList.Single(s => s.songId == "server_song_1");
            Assert.Equal(GameHost.server.baseUrl + "/files/server_song_1.mid.encrypted", song.urlTrack);
            Assert.Equal(("encrypted/server_song_1", "encrypted/mp3/server_song_1", true), (song.file, song.mp3, song.isEncrypted));
        }

        [Fact]
        public void productsFromTheServerAreSortedByValueAndKeptForTheNextStart()
        {
            // Products kept from an earlier run are loaded unsorted, 900 then 50, and come out as
            // 50, 900.
            PlayerPrefs.SetString("iap_products", "{\"result\":[{\"productId\":\"p.diamondpack.900\",\"value\":900},{\"productId\":\"p.diamondpack.50\",\"value\":50}]}");
            IAPDiaMondManager.loadProductsFromLocal();
            Assert.Equal(new[] { 50, 900 }, IAPDiaMondManager.products.Select(p => p.value));

            boot();
            runUntil(() => IAPDiaMondManager.products.Count == 3);
            Assert.Equal(new[] { 100, 500, 1000 }, IAPDiaMondManager.products.Select(p => p.value));
            Assert.Equal(Constant.ANDROID_APP_ID + ".diamondpack.100", IAPDiaMondManager.products[0].productId);
            Assert.Contains("diamondpack.1000", PlayerPrefs.GetString("iap_products"));
        }
    }
}

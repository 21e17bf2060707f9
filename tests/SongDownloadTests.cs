/*
 * Checks how a song from the Parse server is fetched before play. The encrypted track and its
 * audio are written under the persistent data path, and the revision is stored only after the
 * whole download succeeds. A stopped server or a server without the audio both show the localized
 * network-error dialog, leave the revision at 0 and start no game scene. The theory drives
 * SongHelper.loadSong with a stored revision that either matches the server's or is older. A match
 * calls back at once with the local file; an older revision shows the loading dialog and replaces
 * the file.
 */
using System.IO;
using System.Linq;
using Host;
using QuaroNor;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SongDownloadTests : GameTest
    {
        [Fact]
        public void serverSongDownloadsWithTheLoadingDialogThenPlaysItsNotes()
        {
            // Three best stars on the first song and three stored stars make Server Song playable.
            Score.saveBestStars("encrypted/Emotional EDM", 3);
            PlayerPrefs.SetInt("user_stars", 3);
            boot();
            SongHolder holder = null;
            // The holder is captured inside the condition because the server's songs are listed
            // after boot.
            runUntil(() => (holder = Object.FindObjectsOfType<SongHolder>().FirstOrDefault(h => h.title.text == "Server Song")) != null);
            Assert.True(holder.buttonPlay.activeSelf);

            // with the server stopped, the download fails: the network-error dialog, no revision kept, no play
            int port = new System.Uri(GameHost.server.baseUrl).Port;
            GameHost.server.stop();
            try
            {
                holder.buttonPlay.GetComponent<Button>().onClick.Invoke();
                runUntil(() => find<DialogSampleScript>() != null && find<LoadingProgress>() == null);
            }
            finally
            {
                // Restarts the server even if the wait fails, so the retry below can reach it.
                GameHost.server.start(port);
            }
            Assert.Equal(Lean.Localization.LeanLocalization.GetTranslationText("network_error_msg"), find<DialogSampleScript>().dialogBody.text);
            // An unset revision reads as 0, so nothing was kept.
            Assert.Equal(0, PlayerPrefs.GetInt("revision_encrypted/server_song_1"));
            Assert.Null(find<GameManager>());
            // Closes the error dialog before the retry.
            find<DialogSampleScript>().group1Button.GetComponentInChildren<Button>().onClick.Invoke();
            runUntil(() => find<DialogSampleScript>() == null);

            holder.buttonPlay.GetComponent<Button>().onClick.Invoke();
            // During the retry download, the loading dialog shows the song's title.
            runUntil(() => find<LoadingProgress>() != null && find<LoadingProgress>().songTitle.text == "Server Song");
            runUntil(() => find<GameManager>() != null && find<GameManager>().mainTrack != null);

            string track = Path.Combine(Application.persistentDataPath, "encrypted", "server_song_1");
            // The stored track must equal the server's encrypted file byte for byte.
            Assert.Equal(File.ReadAllBytes(Path.Combine(GameHost.server.filesDir, "server_song_1.mid.encrypted")), File.ReadAllBytes(track));
            Assert.True(new FileInfo(Path.Combine(Application.persistentDataPath, "encrypted", "mp3", "server_song_1")).Length > 0);
            Assert.Equal(1, PlayerPrefs.GetInt("revision_encrypted/server_song_1"));
            Assert.Null(find<LoadingProgress>());
            Assert.Contains(EngineHost.loadedScenes, name => name.EndsWith("PlatformJumper"));
            Assert.Equal("server_song_1", GameManager.songData.songId);
            Assert.True(find<GameManager>().mainTrack.notes.Count > 10);
        }

        // a server song whose audio the server lacks: its track still downloads, but the song neither keeps its revision nor plays
        [Fact]
        public void serverSongWithOneFileMissingShowsTheNetworkErrorAndDoesNotPlay()
        {
            string data = Directory.CreateTempSubdirectory("songs").FullName;
            // The data set holds only the song list and the encrypted track.
            File.Copy(Path.Combine(Path.GetDirectoryName(GameHost.server.filesDir), "server.json"), Path.Combine(data, "server.json"));
            Directory.CreateDirectory(Path.Combine(data, "files"));
            File.Copy(Path.Combine(GameHost.server.filesDir, "server_song_1.mid.encrypted"), Path.Combine(data, "files", "server_song_1.mid.encrypted"));
            var server = new ParseServer.ParseServerStandIn(data) { appId = Constant.ANDROID_APP_ID };
            server.start(ParseServer.ParseServerStandIn.freePort());
            Firebase.RemoteConfig.FirebaseRemoteConfig.setServerValue("server_url", server.baseUrl + "/parse");
            PlayerPrefs.SetInt("user_stars", 3);
            boot();
            SongHolder holder = null;
            runUntil(() => (holder = Object.FindObjectsOfType<SongHolder>().FirstOrDefault(h => h.title.text == "Server Song")) != null);
            holder.buttonPlay.GetComponent<Button>().onClick.Invoke();
            runUntil(() => find<DialogSampleScript>() != null && find<LoadingProgress>() == null);
            // The server and its folder are removed once the dialog appears; the checks below read
            // only local state.
            server.stop();
            Directory.Delete(data, true);

            Assert.Equal(Lean.Localization.LeanLocalization.GetTranslationText("network_error_msg"), find<DialogSampleScript>().dialogBody.text);
            // The track reached disk, yet the revision stays 0 because the audio failed.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "encrypted", "server_song_1")));
            Assert.Equal(0, PlayerPrefs.GetInt("revision_encrypted/server_song_1"));
            // Two more seconds without a game scene show that play does not start late either.
            EngineHost.Run(2);
            Assert.Null(find<GameManager>());
        }

        // a song file already downloaded is used as is while its revision is the server's; an older one is downloaded again
        [Theory]
        [InlineData(1, false)]
        [InlineData(0, true)]
        public void downloadedSongIsReusedUntilItsRevisionChanges(int storedRevision, bool downloads)
        {
            boot();
            // The server song is added to the list only after boot.
            runUntil(() => SongData.songList.Any(s => s.songId == "server_song_1"));
            var song = SongData.songList.Single(s => s.songId == "server_song_1");
            string track = Path.Combine(Application.persistentDataPath, song.file);
            Directory.CreateDirectory(Path.GetDirectoryName(track));
            // A three-byte file is written at the song's path, so its final length shows whether a
            // download replaced it.
            File.WriteAllBytes(track, new byte[] { 1, 2, 3 });
            PlayerPrefs.SetInt("revision_" + song.file, storedRevision);

            bool loaded = false;
            SongHelper.loadSong(song, () => loaded = true);
            // At revision 1, which is the server's, the callback runs before loadSong returns; at
            // 0 it waits for the download.
            Assert.Equal(!downloads, loaded);
            if (downloads) runUntil(() => find<LoadingProgress>() != null);
            runUntil(() => loaded && find<LoadingProgress>() == null);
            // After a download the length equals the server file's; otherwise it is still the
            // three written bytes.
            Assert.Equal(downloads ? new FileInfo(Path.Combine(GameHost.server.filesDir, "server_song_1.mid.encrypted")).Length : 3, new FileInfo(track).Length);
            // Either way, the stored revision ends at 1.
            Assert.Equal(1, PlayerPrefs.GetInt("revision_" + song.file));
        }
    }
}

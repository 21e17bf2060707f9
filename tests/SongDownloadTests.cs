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
            Score.saveBestStars("encrypted/Emotional EDM", 3);
            PlayerPrefs.SetInt("user_stars", 3);
            boot();
            SongHolder holder = null;
            runUntil(() => (holder = Object.FindObjectsOfType<SongHolder>().FirstOrDefault(h => h.title.text == "Server Song")) != null);
            Assert.True(holder.buttonPlay.activeSelf);

            holder.buttonPlay.GetComponent<Button>().onClick.Invoke();
            runUntil(() => find<LoadingProgress>() != null && find<LoadingProgress>().songTitle.text == "Server Song");
            runUntil(() => find<GameManager>() != null && find<GameManager>().mainTrack != null);

            string track = Path.Combine(Application.persistentDataPath, "encrypted", "server_song_1");
            Assert.Equal(File.ReadAllBytes(Path.Combine(GameHost.server.filesDir, "server_song_1.mid.encrypted")), File.ReadAllBytes(track));
            Assert.True(new FileInfo(Path.Combine(Application.persistentDataPath, "encrypted", "mp3", "server_song_1")).Length > 0);
            Assert.Equal(1, PlayerPrefs.GetInt("revision_encrypted/server_song_1"));
            Assert.Null(find<LoadingProgress>());
            Assert.Contains(EngineHost.loadedScenes, name => name.EndsWith("PlatformJumper"));
            Assert.Equal("server_song_1", GameManager.songData.songId);
            Assert.True(find<GameManager>().mainTrack.notes.Count > 10);
        }
    }
}

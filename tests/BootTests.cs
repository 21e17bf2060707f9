/*
 * Boots the game once and checks that the device width, the user, the remote config URL on
 * GameHost.server, the gradient controller, the songs and products fetched from that server, and
 * the Songbook scene are all in place.
 */
using System.Linq;
using Host;
using QuaroNor;
using QuaroNor.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BootTests : GameTest
    {
        [Fact]
        public void bootStartsEveryPartThenOpensTheSongBook()
        {
            boot();
            Assert.Equal(1080, Device.expandedWidth);
            Assert.NotNull(User.main);
            Assert.StartsWith(GameHost.server.baseUrl, RemoteConfig.getInstance().getParseURL());
            Assert.NotNull(GradientController.instance);
            runUntil(() => SongData.songList.Any(song => song.songId == "server_song_1"));
            Assert.Contains("server_song_1", PlayerPrefs.GetString("song_list_from_server"));
            Assert.Contains("getIAPProducts", GameHost.server.calls);
            Assert.Contains(EngineHost.loadedScenes, name => name.EndsWith("Songbook"));
        }
    }
}

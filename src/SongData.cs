/*
 * Builds the static song catalogue kept in songList. buildSongList clears it, turns each row of
 * the built-in textData table into a SongData, then merges songs parsed from a JSON list cached in
 * PlayerPrefs and re-sorts everything by stars needed. Server songs carry their own revision
 * number, while built-in songs keep LOCAL_SONG_REVISION; SoundManager and SongPreviewer branch on
 * that to load audio from Resources or from persistentDataPath.
 */
using System;
using System.IO;
using System.Collections.Generic;

using QuaroNor.Parse;
using QuaroNor.UI;
using CloudOnce.Internal;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Pathfinding.Serialization.JsonFx;

public class SongData
{
    public string title, artist;
    public int starsToUnlock;
    public string file, mp3;
    public UnifiedLeaderboard leaderboard;
	public bool isEncrypted;
	public float offsetTime = -0.4f;
	public float EMThreshold = 0.35f;
	/// <summary>
	/// Stays LOCAL_SONG_REVISION for built-in and test songs. parseSongListFromServer overwrites
	/// it, so any other value means the song's files live under persistentDataPath.
	/// </summary>
	public int revision = LOCAL_SONG_REVISION;
	public const int LOCAL_SONG_REVISION = -99;
	public const string TYPE_ADS = "ads";
	public const string TYPE_STAR = "stars";
	public string type = TYPE_STAR;
	/// <summary>
	/// Set only by addTestSongs. When it is set, SoundManager.setupMp3Song treats mp3 as an
	/// absolute file path instead of a Resources path.
	/// </summary>
	public bool isLoadFromDivece;
	public string urlAudio;
	public string urlTrack;
	public string songId;

	/// <summary>
	/// Sorts ascending by starsToUnlock. List.Sort is not stable, so songs with equal values may
	/// change order.
	/// </summary>
	static Comparison<SongData> byStarsToUnlock=delegate(SongData a, SongData b) {
		return a.starsToUnlock.CompareTo(b.starsToUnlock);
	};

    public static List<SongData> songList=new List<SongData>();
    public static string END_LESS="EndLess";
    //song list
    static List<System.Object[]> textData = new List<object[]>(){
        new System.Object[] { "Emotional EDM", "Unknown", 0, "Emotional EDM", null, 0.35f, true, 0f, "stars"},
        new System.Object[] { "EDM Party", "Unknown", 1, "EDM Party", null, 0.35f, true, 0f, "stars"},
        new System.Object[] { "Epic Dubstep Sport", "Unknown", 3, "Epic Dubstep Sport", null, 0.35f, true, 0f, "ads"},
        new System.Object[] { "Make Them Move", "Unknown", 4, "Make Them Move", null, 0.35f, true, 0f, "stars"},
        new System.Object[] { "Eternity and More", "Unknown", 6, "Eternity and More", null, 0.35f, true, 0f, "ads"},
        new System.Object[] { "Renegade", "Unknown", 9, "Renegade", null, 0.35f, true, 0f, "stars" }
    };
	public static List<System.Object[]> endlessSongData = new List<object[]>(){
		new System.Object[] { "Twinkle", 0},
		new System.Object[] { "JingleBell", 0},
		new System.Object[] { "WeWish", 0}
	};

	/// <summary>
	/// Windows players and Android scan a fixed folder, and every other platform returns at once.
	/// Each 'name.bytes' file becomes an unlocked, encrypted, device-loaded song with its mp3
	/// expected beside it; for example, 'Renegade.bytes' gives songId 'Renegade' and title
	/// 'Renegade(test)'. An IO error, such as a missing folder, is swallowed.
	/// </summary>
	static void addTestSongs() {
		string path=string.Empty;
		if (Application.platform == RuntimePlatform.WindowsPlayer)	// Windows
		{
			path = "C:/quaroNor";
		}
		else if (Application.platform == RuntimePlatform.Android)	// Android
		{
			path = "/storage/emulated/0/quaroNor";
		}
		else // iPhone
		{
			return;
		}

		try
		{
			DirectoryInfo info = new DirectoryInfo(path);
			FileInfo[] files = info.GetFiles("*.bytes");
			foreach (FileInfo f in files)
			{
				string songId = f.Name.Substring(0, f.Name.LastIndexOf(".bytes"));

				SongData songData = new SongData();
				songData.title = songId + "(test)";
				songData.artist = string.Empty;
				songData.starsToUnlock = 0;
				songData.file = path + "/" + f.Name;
				songData.leaderboard = null;
				songData.mp3 = path + "/" + songId + ".mp3";
				songData.songId = songId;
				songData.isEncrypted = true;
				songData.isLoadFromDivece = true;

				songList.Add(songData);
			}
		}
		catch (Exception ex)
		{

		}
	}

	/// <summary>
	/// Rows are positional: title, artist, stars, id, leaderboard, threshold, encrypted flag,
	/// offset, type. A row of 7 or more entries switches file and mp3 to the 'encrypted/' and
	/// 'encrypted/mp3/' paths, so 'Renegade' gets file 'encrypted/Renegade'. The 'songs/' prefix,
	/// or the bare END_LESS id, only remains for shorter rows.
	/// </summary>
	public static void buildSongList()
    {
        songList.Clear();
        for (int i = 0; i < textData.Count; i++)
        {
			System.Object[] customArray = textData[i];
			SongData songData = new SongData();
			songData.title = customArray[0].ToString();
			songData.artist = customArray[1].ToString();
			songData.starsToUnlock = (int)customArray[2];
			songData.songId = customArray[3].ToString();

            if (!customArray[3].ToString().Equals(END_LESS))
            {
                songData.file = "songs/" + customArray[3].ToString();
            }
            else
            {
                songData.file = customArray[3].ToString();
            }
            try {
                // A null entry casts to null. An object of another type throws, and the catch
                // leaves the song with no leaderboard.
                songData.leaderboard = (UnifiedLeaderboard)customArray[4];
            }
            catch
            {
                songData.leaderboard = null;
            }

            if (customArray.Length >= 6)
            {
                songData.EMThreshold = (float)customArray[5];
            }

            if (customArray.Length >= 7)
            {
                try
                {
                    songData.file = "encrypted/" + customArray[3].ToString();
                    songData.mp3 = "encrypted/mp3/" + customArray[3].ToString();
                    songData.isEncrypted = (bool)customArray[6];
                    songData.offsetTime = (float)customArray[7];                    
                }
                catch (Exception ex)
                {

                }
            }
			if (customArray.Length >= 9)
			{
				songData.type = (string)customArray[8];
			}

            songList.Add(songData);
        }

		//build list from server
		string songListFromServer = PlayerPrefs.GetString("song_list_from_server", null);
		// GetString returns the null default when the key was never saved, so the server merge is
		// skipped. A parse failure is logged and leaves only the built-in songs, in table order.
		if (songListFromServer != null) {
			try {
				songList.AddRange(parseSongListFromServer(songListFromServer));
                songList.Sort(byStarsToUnlock);
			} catch(Exception ex) {
				Debug.LogError("song list from server: " + ex.Message);
			}
		}
	}

	/// <summary>
	/// Relative urlAudio and urlTrack are joined to the song's baseUrl, or to a fixed default when
	/// baseUrl is null or empty. Local paths come from songId: 'abc' gives file 'encrypted/abc' and
	/// mp3 'encrypted/mp3/abc', which are later resolved under persistentDataPath. Deserialization
	/// errors propagate to the caller.
	/// </summary>
	public static List<SongData> parseSongListFromServer(string jsonData) {
		SongListResponse result = JsonReader.Deserialize<SongListResponse>(jsonData);
		List<Song> songs = result.result;
		List<SongData> songList = new List<SongData>();

		string defaultMediaUrl = "https://media-cdn.example/";
		foreach (Song song in songs) {
			SongData songData = new SongData();

			string baseUrl = string.IsNullOrEmpty(song.baseUrl)? defaultMediaUrl : song.baseUrl;
			songData.title = song.title;
			songData.artist = song.artist;
			songData.starsToUnlock = song.starsToUnlock;
			songData.urlAudio = baseUrl + song.urlAudio;
			songData.urlTrack = baseUrl + song.urlTrack;
			songData.songId = song.songId;
			songData.file = "encrypted/" + song.songId;
			songData.offsetTime = song.offsetTime;
			songData.revision = song.revision;
			songData.type = song.type;
			songData.isEncrypted = true;
			songData.mp3 = songData.file.Replace("encrypted/", "encrypted/mp3/");

			songList.Add(songData);
		}
		return songList;
	}
}

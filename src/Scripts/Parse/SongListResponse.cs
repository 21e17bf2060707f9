/*
 * Song list response and per-song data.
 */
using System.Collections.Generic;

namespace QuaroNor.Parse {
	internal class SongListResponse {
		public List<Song> result;
	}

	/// <summary>
	/// A new Song starts with type "stars", offsetTime -0.4 and revision 1 until these fields are
	/// set.
	/// </summary>
	public class Song {
		public string songId;
		public string title;
		public string artist;
		public string urlAudio;
		public string urlTrack;
        public int starsToUnlock;
        public string type = "stars";
		public string leaderboardId; 
        public string baseUrl;
        public float offsetTime = -0.4f;
        public int revision = 1;
	}
}

/*
 * Holds one user's score and stars for a song, found by songId.
 */
namespace QuaroNor.Parse {
	public class Record{
		public ParseUser user;
		public string songId;
		public int score;
		public int stars;
	}
}

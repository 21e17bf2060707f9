/*
 * Data holder stored per string key in ParseUser.achievements.
 */
namespace QuaroNor.Parse {
	public class AchievementStatus {
		public int p;
		public bool s;
	}
}

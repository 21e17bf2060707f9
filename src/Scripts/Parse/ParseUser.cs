/*
 * Parsed user record; castToMainUser copies its fields into User.main and its ball, song and
 * achievement data into local helpers.
 */
using System.Collections.Generic;

namespace QuaroNor.Parse {
	public class ParseUser : object{

		public string objectId;
		public string displayName;
		public string providerId;
		public string providerUid;
		public string email;
		public bool isAdmin;
		public List<int> purchasedBalls;
		public List<string> unlockedSongs;
        public string country;
        public int diamonds;
        public Dictionary<string, AchievementStatus> achievements;

        public ParseUser() : base()
        {
        }

        /// <summary>
        /// Overwrites each copied field of User.main, including diamonds and country, with this
        /// record's values, so local values are lost.
        /// </summary>
        internal void castToMainUser()
        {
            User user = User.main;
            user.id = this.objectId;
            user.displayName = this.displayName;
            user.providerId = this.providerId;
            user.providerUid = this.providerUid;
            user.email = this.email;
            user.isAdmin = this.isAdmin;
            BallHelper.setActiveInLocal(this.purchasedBalls);
			SongHelper.unlockAdSongsInLocal (this.unlockedSongs);
            AchievementHelper.updateAchievementsInLocal(this.achievements);
            user.country = this.country;
            user.diamonds = this.diamonds;

            // Saves last, so the stored user data already holds every value copied above.
            user.saveUserData();
        }
    }
}

/*
 * Holds the current user in the static User.main and keeps its fields in PlayerPrefs.
 * initializeMainUser must run before User.main is used; it builds the user once from stored values
 * with defaults. Stars and diamonds are not cached but go through PlayerPrefs on every access. The
 * other fields are copied in at start and written back by saveUserData. onSignOut resets the
 * fields and deletes account, progress and achievement keys.
 */
using UnityEngine;

namespace QuaroNor
{
    public class User
    {
        internal static User main;

        /// <summary>
        /// Every read goes to PlayerPrefs and every write saves at once, so the value persists
        /// without calling saveUserData.
        /// </summary>
        internal int diamonds
        {
            get{
                return PlayerPrefs.GetInt("user_diamonds", 0);
            }
            set{
                PlayerPrefs.SetInt("user_diamonds", value);
                PlayerPrefs.Save();
            }
        }

        internal int stars
        {
            get
            {
                return PlayerPrefs.GetInt("user_stars", 0);
            }
            set{
                PlayerPrefs.SetInt("user_stars", value);
                PlayerPrefs.Save();
            }
        }

        internal string displayName = "Anonymous";

        internal string id = "Anonymous";

        public string languageCode = string.Empty;

        internal string providerId;

        internal string providerUid;

        internal string email;

        internal string country;

        internal bool isAdmin;

        internal static void initializeMainUser()
        {
            // This runs only while main is null, so later calls keep the existing instance along
            // with any unsaved field changes.
            if (User.main == null)
            {
                User.main = new User();
                main.languageCode = PlayerPrefs.GetString("LeanLocalization.CurrentLanguage", "EN");
                main.id = PlayerPrefs.GetString("user_uid", "Anonymous");
                main.displayName = PlayerPrefs.GetString("user_display_name", "Anonymous");
    
                //optinal user info
                main.providerId = PlayerPrefs.GetString("user_providerId", null);
                main.providerUid = PlayerPrefs.GetString("user_providerUid", null);
                main.email = PlayerPrefs.GetString("user_email", null);
                main.country = PlayerPrefs.GetString("user_country", null);
                // The admin flag is stored as an int: exactly 1 means true, and any other value
                // means false.
                main.isAdmin = PlayerPrefs.GetInt("user_isAdmin", 0) == 1;

                Debug.Log("uid = " + User.main.id + ", displayName = " + User.main.displayName);
            }
        }

        internal bool isGoogleUser()
        {
            return "Google".Equals(providerId);
        }

        internal bool isFacebookUser()
        {
            return "Facebook".Equals(providerId);
        }

        internal void saveUserData()
        {
            PlayerPrefs.SetString("user_display_name", this.displayName);
            PlayerPrefs.SetString("user_uid", this.id);
            PlayerPrefs.SetString("user_providerId", this.providerId);
            PlayerPrefs.SetString("user_providerUid", this.providerUid);
            PlayerPrefs.SetString("user_email", this.email);
            PlayerPrefs.SetString("user_country", this.country);
            PlayerPrefs.SetInt("user_stars", this.stars);
            PlayerPrefs.SetInt("user_diamonds", this.diamonds);
            PlayerPrefs.SetInt("user_isAdmin", isAdmin ? 1 : 0);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Rebuilds the total from the best stars of each song in SongData.songList, skipping
        /// values of zero or less. For example, 3, 0 and 2 give 5, which is saved through the stars
        /// setter.
        /// </summary>
        internal void countStars()
        {
            int stars = 0;
            foreach(SongData entry in SongData.songList)
            {
                int starEntry = Score.loadBestStars(entry.file);
                if (starEntry > 0)
                {
                    stars += starEntry;
                }
            }
            Debug.Log("countStars: " + stars);
            this.stars = stars;
        }

        public bool isSignedIn()
        {
            // This reads the static main rather than this, and counts as signed in when a
            // non-empty provider uid is present.
            return !string.IsNullOrEmpty(main.providerUid);
        }

        /// <summary>
        /// -----Sign out flow-----
        /// - delete user id, provider, email
        /// - delete all data in preference
        /// </summary>
        public void onSignOut()
        {
            //put this at first
            main.id = "Anonymous";
            main.displayName = "Anonymous";
            main.providerId = null;
            main.providerUid = null;
            main.email = null;
            main.country = null;
            // These setters write zeros to PlayerPrefs, and the same keys are then deleted below.
            main.diamonds = 0;
            main.stars = 0;
            main.isAdmin = false;

            PlayerPrefs.DeleteKey("user_uid");
            PlayerPrefs.DeleteKey("user_display_name");
            PlayerPrefs.DeleteKey("user_providerId");
            PlayerPrefs.DeleteKey("user_providerUid");
            PlayerPrefs.DeleteKey("user_email");
            PlayerPrefs.DeleteKey("user_country");

            PlayerPrefs.DeleteKey("BEST_SCORE" + SongData.END_LESS);

            PlayerPrefs.DeleteKey("user_stars");
            PlayerPrefs.DeleteKey("user_diamonds");
            PlayerPrefs.DeleteKey("user_isAdmin");

            // Ball activity, per-song best scores and star counts, and achievement flags are
            // cleared as well, so the next user starts without this user's progress.
            foreach(BallData entry in BallHelper.ballList)
            {
                BallHelper.setInactiveInLocal(entry);
            }

            foreach(SongData entry in SongData.songList)
            {
                PlayerPrefs.DeleteKey("BEST_SCORE" + entry.file);
                PlayerPrefs.DeleteKey(entry.file + "_prefs_numstar");
            }

            foreach(AchievementItemData entry in AchievementHelper.achievementItemData)
            {
                PlayerPrefs.DeleteKey("achievement_" + entry.id);
            }

            PlayerPrefs.Save();
        }
    }
}

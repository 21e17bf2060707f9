/*
 * Stores per-song best scores and star counts in PlayerPrefs. Scores use the key PREFS_BEST_SCORE
 * plus the song id, and stars use the song id plus PREFS_NUMSTAR.
 */
using QuaroNor.UI;
using UnityEngine;

namespace QuaroNor
{
    public static class Score
    {
        public const string PREFS_NUMSTAR = "_prefs_numstar";
        public const string PREFS_BEST_SCORE = "BEST_SCORE";

        /// <summary>
        /// A missing record reads as 0. Only a strictly higher score is written, so a first score
        /// of 0 or below is never stored.
        /// </summary>
        public static void checkToSaveScore(string songId,int score)
        {
            int best = loadBestScore(songId);
            if (score > best)
            {
                PlayerPrefs.SetInt(PREFS_BEST_SCORE + songId, score);
                PlayerPrefs.Save();
            }
        }

        public static int loadBestScore(string songId)
        {
            return PlayerPrefs.GetInt(PREFS_BEST_SCORE + songId, 0);
        }

        /// <summary>
        /// Uses GameManager.songData.file as the song id.
        /// </summary>
        public static int loadBestScore()
        {
            return PlayerPrefs.GetInt(PREFS_BEST_SCORE + GameManager.songData.file, 0);
        }

        public static int loadBestStars(string songId)
        {
            return PlayerPrefs.GetInt(songId + PREFS_NUMSTAR, 0);
        }

        public static void saveBestStars(string songId,int stars)
        {
            PlayerPrefs.SetInt(songId + PREFS_NUMSTAR, stars);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Removes both keys but does not call PlayerPrefs.Save.
        /// </summary>
        public static void deleteRecord(string songId)
        {
            PlayerPrefs.DeleteKey( PREFS_BEST_SCORE + songId);
            PlayerPrefs.DeleteKey(songId + PREFS_NUMSTAR);
        }
    }
}

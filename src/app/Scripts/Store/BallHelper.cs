/*
 * Keeps the ball and egg catalogues and stores, in PlayerPrefs, which balls are unlocked and which
 * is current. Each unlock flag is stored under PREFS_KEY_BALL_ACTIVE followed by the id, for
 * example "ball_active_7", and BallData.isActive reads it back. setActive saves at once and also
 * reports the ball through ParseClient. The InLocal methods change only local prefs and do not
 * call Save.
 */
using System.Collections.Generic;
using UnityEngine;
using QuaroNor.UI;

namespace QuaroNor
{
    public class BallHelper
    {
        public const int DEFAULT_BALL_ID = 0;
        public const string PREFS_KEY_BALL_ACTIVE = "ball_active_";
        const string PREFS_KEY_CURRENT_BALL = "current_ball_id";

        // diamondSpent 0: free by watching a video
        public static List<BallData> ballList = new List<BallData>()
        {
            new BallData(DEFAULT_BALL_ID, "Default", Player.defaultBallPrefab, 0),
            new BallData(1, "Basketball", "Basketball", 100),
            new BallData(2, "Football", "Football", 100),
            new BallData(3, "Tennis", "Tennis", 150),
            new BallData(4, "Bowling", "Bowling", 150),
            new BallData(5, "Billiard", "Billiard", 200),
            new BallData(6, "Moon", "Moon", 200),
            new BallData(7, "Earth", "Earth", 300),
            new BallData(8, "Mars", "Mars", 300),
            new BallData(9, "Watermelon", "Watermelon", 400),
            new BallData(10, "Donut", "Donut", 500),
            new BallData(11, "Orange", "Orange", 0),
            new BallData(12, "Pizza", "Pizza", 0),
        };

        /// <summary>
        /// Egg ids start at 101, so they do not clash with ball ids 0 to 12 in the shared prefs
        /// keys or in the lookup by id.
        /// </summary>
        public static List<BallData> eggList = new List<BallData>()
        {
            new BallData(101, "Golden Egg", "EggGold", 300),
            new BallData(102, "Blue Egg", "EggBlue", 200),
            new BallData(103, "Green Egg", "EggGreen", 0),
        };

        public static int getCurrentBallId()
        {
            return PlayerPrefs.GetInt(PREFS_KEY_CURRENT_BALL, DEFAULT_BALL_ID);
        }

        public static void setCurrentBallId(int id)
        {
            PlayerPrefs.SetInt(PREFS_KEY_CURRENT_BALL, id);
            PlayerPrefs.Save();
        }

        public static BallData getPrefabNameById(int id)
        {
            // The ball list is searched first, then the egg list. An unknown id falls back to the
            // first ball, so a stale saved id such as 50 still yields the Default entry.
            BallData ball = ballList.Find(b => b.id == id) ?? eggList.Find(b => b.id == id);
            return ball ?? ballList[0];
        }

        public static void setActive(BallData ball)
        {
            PlayerPrefs.SetInt(PREFS_KEY_BALL_ACTIVE + ball.id, 1);
            PlayerPrefs.Save();
            ParseClient.addPurchasedBall(ball.id);
        }

        /// <summary>
        /// A null list is ignored. The flags are written without PlayerPrefs.Save, so they reach
        /// disk only when something later saves or when Unity saves on quit.
        /// </summary>
        public static void setActiveInLocal(List<int> ids)
        {
            if (ids == null)
            {
                return;
            }
            foreach (int id in ids)
            {
                PlayerPrefs.SetInt(PREFS_KEY_BALL_ACTIVE + id, 1);
            }
        }

        public static void setInactiveInLocal(BallData ball)
        {
            PlayerPrefs.DeleteKey(PREFS_KEY_BALL_ACTIVE + ball.id);
            // Deleting the current-ball key makes getCurrentBallId fall back to DEFAULT_BALL_ID,
            // so a locked ball is never left selected.
            if (ball.id == getCurrentBallId())
            {
                PlayerPrefs.DeleteKey(PREFS_KEY_CURRENT_BALL);
            }
        }
    }
}

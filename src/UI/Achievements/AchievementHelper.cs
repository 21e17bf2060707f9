/*
 * Keeps the static table of game achievements and syncs each entry's CloudOnce achievement, local
 * claim flags and server state through ParseClient. Unlocks and increments change the CloudOnce
 * object first, then report to the server, then call AchievementNotification.updateUI to refresh
 * badges. Server data comes back in through updateAchievementsInLocal. A PlayerPrefs key
 * "achievement_" + id set to 1 marks a reward as claimed, and countUnclaimedAchievements and
 * AchievementItem read that key.
 */
using CloudOnce;
using CloudOnce.Internal;
using QuaroNor.Parse;
using QuaroNor.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuaroNor
{
    public class AchievementHelper
    {
        /// <summary>
        /// Ids must stay unique and must match the keys used by the server and by the "acde_" + id
        /// translations. Lookups take the first match.
        /// </summary>
        public static List<AchievementItemData> achievementItemData = new List<AchievementItemData>
        {
        new AchievementItemData("perfect_5", "Perfection", Achievements.get_5_perfects_in_a_row , "ic_perfect_5",1 , 10),
        new AchievementItemData("perfect_10", "Perfection II", Achievements.get_10_perfects_in_a_row,"ic_perfect_10",1 , 20),
        new AchievementItemData("perfect_30", "Perfection III", Achievements.get_30_perfects_in_a_row ,"ic_perfect_30",1 , 50),
        
        new AchievementItemData("booster_5", "Boosters", Achievements.use_5_boosters,"ic_5 boosters",5 , 20),
        new AchievementItemData("booster_10", "Boosters II", Achievements.use_10_boosters ,"ic_10 boosters", 10, 50),
        new AchievementItemData("booster_30", "Boosters III", Achievements.use_30_boosters ,"ic_30 boosters",30, 100),
        
        new AchievementItemData("first_sharing", "Sharing is happiness", Achievements.first_sharing ,"ic_share",1 , 20),
        new AchievementItemData("first_purchase", "First purchase", Achievements.first_purchase ,"ic_shop",1 , 50),
        
        new AchievementItemData("get_star_3", "Star Collector", Achievements.get_3_stars ,"ic_get 100star",3 , 10),
        new AchievementItemData("get_star_30", "Star Collector II", Achievements.get_30_stars ,"ic_get 50 star",30 , 20),
        new AchievementItemData("get_star_100", "Star Collector III", Achievements.get_100_stars ,"ic_get 100 star",100 , 50),
        
        new AchievementItemData("first_song", "First song completed", Achievements.complete_1st_song ,"ic_first song complete",1 , 10),

        new AchievementItemData("get_score_500", "Endless runner", Achievements.Get_500_score_in_endless ,"ic_endless rumer_500" , 1, 20),
        new AchievementItemData("get_score_1000", "Endless runner II", Achievements.Get_1000_score_in_endless ,"ic_endless rumer_1000" ,1, 50),
        new AchievementItemData("get_score_2000", "Endless runner III", Achievements.Get_2000_score_in_endless ,"ic_endless rumer_2000" , 1, 100),

        new AchievementItemData("unlock_ball_2", "Fashionista", Achievements.unlock_2_balls_in_total ,"ic_2_fashionista", 2 , 10),
        new AchievementItemData("unlock_ball_5", "Fashionista II", Achievements.unlock_5_balls_in_total ,"ic_5_fashionista", 5 , 20),
        new AchievementItemData("unlock_ball_10", "Fashionista III", Achievements.unlock_10_balls_in_total ,"ic_10_fashionista", 10 ,50),
        
        new AchievementItemData("retry_5", "Don't Give Up!", Achievements.retry_5_times ,"ic_try 5 time", 5 ,10),
        new AchievementItemData("retry_20", "Still Not Give Up!", Achievements.retry_20_times ,"ic_try 20 time", 20 ,20),
        new AchievementItemData("retry_100", "Never Give Up!", Achievements.retry_100_times ,"ic_try 100 time", 100 ,50),
        };

        /// <summary>
        /// Stops at the first entry whose id matches. An unknown id changes nothing but still
        /// refreshes the notification UI. This overload reports to the server without checking
        /// sign-in.
        /// </summary>
        public static void unlockAchievement(string id)
        {
            foreach (var item in achievementItemData)
            {
                if (item.id.Equals(id))
                {
                    item.achievement.Unlock();
                    ParseClient.updateUserAchievement(id, 1);
                    break;
                }
            }

            AchievementNotification.updateUI();
        }

        /// <summary>
        /// The CloudOnce unlock always happens, but the server is told only for a signed-in user
        /// and only if the achievement is in the table.
        /// </summary>
        public static void unlockAchievement(UnifiedAchievement achievement)
        {
            achievement.Unlock();
            if (User.main.isSignedIn())
            {
                foreach (var item in achievementItemData)
                {
                    if (achievement.Equals(item.achievement))
                    {
                        ParseClient.updateUserAchievement(item.id, 1);
                        break;
                    }
                }
            }

            AchievementNotification.updateUI();
        }

        /// <summary>
        /// Every table entry whose id is a key gets incremented by that key's value, capped by its
        /// maxLevel. The whole dictionary is sent to the server, including any keys the table does
        /// not have.
        /// </summary>
        public static void increaseAchievementProgress(Dictionary<string, int> achievements)
        {
            foreach (var item in achievementItemData)
            {
                foreach (var key in achievements.Keys)
                {
                    if (item.id.Equals(key))
                    {
                        item.achievement.Increment(achievements[key], item.maxLevel);
                    }
                }
            }

            ParseClient.updateUserAchievements(achievements);

            AchievementNotification.updateUI();
        }

        public static void updateAchievementsInLocal(Dictionary<string , AchievementStatus> achievements)
        {
            // A null map returns early, without the UI refresh the other paths do.
            if (achievements == null)
            {
                return;
            }
            foreach(var item in achievementItemData)
            {
                if (achievements.ContainsKey(item.id))
                {
                    // One-step achievements marked complete on the server (p == 1) are unlocked
                    // outright. Every other case increments by the server's progress p.
                    if (item.maxLevel == 1 && achievements[item.id].p == 1)
                    {
                        Debug.Log("unlock Achievements: id = " + item.id);
                        item.achievement.Unlock();
                    }
                    else
                    {
                        item.achievement.Increment(achievements[item.id].p,item.maxLevel);
                    }

                    // The server's s flag overwrites the local claim flag in both directions, so a
                    // claim made only on this device is cleared when the server reports unclaimed.
                    bool claimed = achievements[item.id].s;
                    if (claimed)
                    {
                        PlayerPrefs.SetInt("achievement_" + item.id, 1);
                    }
                    else
                    {
                        PlayerPrefs.DeleteKey("achievement_" + item.id);
                    }
                }
            }
            AchievementNotification.updateUI();
        }

        /// <summary>
        /// Counts achievements that are complete (local level at or above maxLevel) but not yet
        /// claimed. For example, retry_20 at level 20 with no "achievement_retry_20" key counts as
        /// one.
        /// </summary>
        public static int countUnclaimedAchievements()
        {
            int count = 0;
            foreach (AchievementItemData item in achievementItemData)
            {
                int localLevel = item.achievement.getLocalLevel();
                if (localLevel >= item.maxLevel && PlayerPrefs.GetInt("achievement_" + item.id, 0) == 0)
                {
                    count++;
                }
            }
            return count;
        }
    }
}

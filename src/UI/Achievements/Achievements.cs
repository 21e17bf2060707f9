/*
 * Declares the game's achievements as static UnifiedAchievement fields, each built from an id
 * string spelled the same as its field name. Because they are static readonly, each object is
 * created once when the class is first used, and the field cannot be pointed at another object.
 * The references stay fixed, but the objects themselves can still change. There are twenty-one
 * achievements in all: six tiers of three thresholds (perfect streaks, boosters used, stars,
 * endless score, balls unlocked and retries) and three one-off achievements.
 */
using CloudOnce.Internal;

namespace CloudOnce
{
    // The game's achievements (CloudOnce keeps them in a generated class)
    public static class Achievements
    {
        /// <summary>
        /// Streak tiers at 5, 10 and 30 in a row; only the threshold in the id separates them.
        /// </summary>
        public static readonly UnifiedAchievement get_5_perfects_in_a_row = new UnifiedAchievement("get_5_perfects_in_a_row");
        public static readonly UnifiedAchievement get_10_perfects_in_a_row = new UnifiedAchievement("get_10_perfects_in_a_row");
        public static readonly UnifiedAchievement get_30_perfects_in_a_row = new UnifiedAchievement("get_30_perfects_in_a_row");
        public static readonly UnifiedAchievement use_5_boosters = new UnifiedAchievement("use_5_boosters");
        public static readonly UnifiedAchievement use_10_boosters = new UnifiedAchievement("use_10_boosters");
        public static readonly UnifiedAchievement use_30_boosters = new UnifiedAchievement("use_30_boosters");
        /// <summary>
        /// first_sharing, first_purchase and complete_1st_song are the three single achievements
        /// with no higher tier.
        /// </summary>
        public static readonly UnifiedAchievement first_sharing = new UnifiedAchievement("first_sharing");
        public static readonly UnifiedAchievement first_purchase = new UnifiedAchievement("first_purchase");
        public static readonly UnifiedAchievement get_3_stars = new UnifiedAchievement("get_3_stars");
        public static readonly UnifiedAchievement get_30_stars = new UnifiedAchievement("get_30_stars");
        public static readonly UnifiedAchievement get_100_stars = new UnifiedAchievement("get_100_stars");
        public static readonly UnifiedAchievement complete_1st_song = new UnifiedAchievement("complete_1st_song");
        /// <summary>
        /// These three ids begin with a capital G while every other id is lower case. Each string
        /// is kept exactly as written.
        /// </summary>
        public static readonly UnifiedAchievement Get_500_score_in_endless = new UnifiedAchievement("Get_500_score_in_endless");
        public static readonly UnifiedAchievement Get_1000_score_in_endless = new UnifiedAchievement("Get_1000_score_in_endless");
        public static readonly UnifiedAchievement Get_2000_score_in_endless = new UnifiedAchievement("Get_2000_score_in_endless");
        /// <summary>
        /// Ball-unlock tiers count balls in total, at 2, 5 and 10.
        /// </summary>
        public static readonly UnifiedAchievement unlock_2_balls_in_total = new UnifiedAchievement("unlock_2_balls_in_total");
        public static readonly UnifiedAchievement unlock_5_balls_in_total = new UnifiedAchievement("unlock_5_balls_in_total");
        public static readonly UnifiedAchievement unlock_10_balls_in_total = new UnifiedAchievement("unlock_10_balls_in_total");
        public static readonly UnifiedAchievement retry_5_times = new UnifiedAchievement("retry_5_times");
        public static readonly UnifiedAchievement retry_20_times = new UnifiedAchievement("retry_20_times");
        public static readonly UnifiedAchievement retry_100_times = new UnifiedAchievement("retry_100_times");
    }
}

/*
 * Holds the display and reward data for one achievement: id, name, icon path, diamond reward, max
 * level and the CloudOnce UnifiedAchievement it wraps, all set by the constructor.
 */
using CloudOnce;
using CloudOnce.Internal;

namespace QuaroNor
{
    public class AchievementItemData
    {
        public string name;
        public string iconFilePath;
        public int diamondReward;
        public int maxLevel;
        public UnifiedAchievement achievement;
        public string id;
        public AchievementItemData(string id, string name , UnifiedAchievement achievement , string icon ,int maxLevel , int diamond)
        {
            this.id = id;
            this.name = name;
            this.achievement = achievement;
            this.iconFilePath = icon;
            this.maxLevel = maxLevel;
            this.diamondReward = diamond;
        }

    }
}

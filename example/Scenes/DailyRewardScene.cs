// Scene "DailyReward": the day's diamonds, claimable once a day (DailyRewardScene).
using UnityEngine;
using static Host.Kit;

namespace Host
{
    /// <summary>
    /// DailyRewardScene builds the daily reward dialog through Kit.dialog: a reward label and a
    /// claim button wired to the dialog's claimReward.
    /// </summary>
    public static class DailyRewardScene
    {
        public const string NAME = "TwistTheBall-PlatformJumper/Scene/DailyReward";

        public static void build()
        {
            Transform panel;
            var dialog = dialog<QuaroNor.UI.DailyRewardScene>(out panel);
            dialog.rewardText = label("Reward", panel);
            button("Button Claim", panel, dialog.claimReward);
        }
    }
}

/*
 * Shows and pays the daily diamond reward. A reward is due whenever the stored claim date, as
 * local yyyyMMdd, differs from today's, so the first launch and any later day qualify. The amount
 * cycles through DAILY_REWARDS by the count of days ever claimed, not consecutive days. Claiming
 * credits diamonds, stores date and count, then refreshes diamond displays and the notification;
 * the dialog closes either way.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuaroNor.UI
{
    // The "DailyReward" dialog: the day's diamonds, claimable once a day
    public class DailyRewardScene : Dialog
    {
        const string PREFS_KEY_LAST_CLAIMED_DATE = "daily_reward_last_claimed_date";
        const string PREFS_KEY_CLAIMED_DAYS = "daily_reward_claimed_days";
        const string DATE_FORMAT = "yyyyMMdd";
        /// <summary>
        /// Claim counts 0 to 6 give 10 to 100; the eighth claim (count 7) wraps back to 10.
        /// </summary>
        static readonly int[] DAILY_REWARDS = { 10, 20, 30, 40, 50, 60, 100 };

        public Text rewardText;
        public UnityAction onDismiss;

        public static bool hasDailyReward()
        {
            // Any different date, earlier or later, counts as due, so turning the clock back also
            // qualifies.
            return PlayerPrefs.GetString(PREFS_KEY_LAST_CLAIMED_DATE, string.Empty) != DateTime.Now.ToString(DATE_FORMAT);
        }

        public static int countUnclaimedReward()
        {
            return hasDailyReward() ? 1 : 0;
        }

        static int getTodayReward()
        {
            return DAILY_REWARDS[PlayerPrefs.GetInt(PREFS_KEY_CLAIMED_DAYS, 0) % DAILY_REWARDS.Length];
        }

        protected override void Start()
        {
            base.Start();
            // Empty when already claimed today, otherwise for example "+30" after two earlier
            // claims.
            rewardText.text = countUnclaimedReward() > 0 ? "+" + getTodayReward() : string.Empty;
            FindObjectOfType<SoundManager>().playDailyRewardPopupSound();
        }

        public void claimReward()
        {
            if (hasDailyReward())
            {
                Diamond.updateUserDiamond(getTodayReward());
                // Saving today's date makes hasDailyReward false, refusing a second claim the same
                // day.
                PlayerPrefs.SetString(PREFS_KEY_LAST_CLAIMED_DATE, DateTime.Now.ToString(DATE_FORMAT));
                PlayerPrefs.SetInt(PREFS_KEY_CLAIMED_DAYS, PlayerPrefs.GetInt(PREFS_KEY_CLAIMED_DAYS, 0) + 1);
                PlayerPrefs.Save();
                FindObjectOfType<SoundManager>().playClaimRewardSound();
                DiamondUIDirector.updateAllObjects();
                DailyRewardNotification.updateUI();
            }
            closeDialog();
        }

        protected override void removeSelf()
        {
            SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/DailyReward");
            if (onDismiss != null)
            {
                onDismiss();
            }
        }
    }
}

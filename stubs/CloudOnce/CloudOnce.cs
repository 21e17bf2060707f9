// Stand-in for CloudOnce (game services): signing in succeeds only to the account that the host or a test set in Cloud.configuredAccount; achievements keep the game's local progress in PlayerPrefs and reach the service (Cloud.unlockedAchievements) only while signed in; leaderboard scores are logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CloudOnce
{
    public static class Cloud
    {
        // The stand-in's own (not CloudOnce's): the device's game-services account (null: none); clearing it signs out.
        public static string configuredAccount;
        public static readonly HashSet<string> unlockedAchievements = new HashSet<string>();
        private static bool signedIn;

        // Stand-in only: no account, signed out, no achievement unlocked on the service.
        public static void standInReset()
        {
            configuredAccount = null;
            signedIn = false;
            unlockedAchievements.Clear();
        }

        public static bool IsSignedIn
        {
            get { return signedIn && configuredAccount != null; }
        }

        public static void SignIn(bool autoCloudLoad, Action<bool> callback)
        {
            SdkStandIn.later(() =>
            {
                signedIn = configuredAccount != null;
                Debug.Log("CloudOnce: sign in " + (signedIn ? "as " + configuredAccount : "failed, no account"));
                if (callback != null) callback(signedIn);
            });
        }
    }
}

namespace CloudOnce.Internal
{
    public class UnifiedAchievement
    {
        private const string KEY_PREFIX = "CloudOnce.Achievement.";
        public readonly string ID;
        private int maxLevel = 1;

        public UnifiedAchievement(string id)
        {
            ID = id;
        }

        public bool IsUnlocked
        {
            get { return Cloud.IsSignedIn && Cloud.unlockedAchievements.Contains(ID); }
        }

        public int getLocalLevel()
        {
            return PlayerPrefs.GetInt(KEY_PREFIX + ID, 0);
        }

        public void Unlock()
        {
            setLocalLevel(maxLevel);
        }

        public void Increment(double current, double max)
        {
            maxLevel = (int)max;
            setLocalLevel((int)Math.Min(current, max));
        }

        private void setLocalLevel(int level)
        {
            level = Math.Max(level, getLocalLevel());
            PlayerPrefs.SetInt(KEY_PREFIX + ID, level);
            Debug.Log("CloudOnce: achievement " + ID + " at " + level + "/" + maxLevel);
            if (level >= maxLevel && Cloud.IsSignedIn && Cloud.unlockedAchievements.Add(ID))
            {
                Debug.Log("CloudOnce: achievement " + ID + " unlocked on the service");
            }
        }
    }

    // The game declares no leaderboard, so none is ever made; a score would be logged.
    public class UnifiedLeaderboard
    {
        public void SubmitScore(long score, Action<bool> onComplete)
        {
            bool sent = Cloud.IsSignedIn;
            Debug.Log("CloudOnce: score " + score + (sent ? " submitted" : " not sent, not signed in"));
            if (onComplete != null) SdkStandIn.later(() => onComplete(sent));
        }
    }
}

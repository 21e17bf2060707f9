/*
 * Stateless helpers shared across the game. The only state lives in PlayerPrefs: a first-play
 * flag, and the last interstitial time read by the interstitial check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace QuaroNor
{
    public static class Utils
    {
        const string KEY_PLAYED_FIRST_TIME = "played_first_time";

        public static string Md5Sum(string text)
        {
            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
            {
                // x2 gives two lowercase hex digits per byte, so the digest is 32 characters.
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        public static string stringify<T>(List<T> list)
        {
            // For example [1, 2, 3]; a null list prints null.
            return list == null ? "null" : "[" + string.Join(", ", list) + "]";
        }

        public static Color setAlpha(Color color, float alpha)
        {
            // Color is a struct, so the caller's value stays unchanged and the altered copy is
            // returned.
            color.a = alpha;
            return color;
        }

        public static T randomOne<T>(List<T> list)
        {
            // The int overload of Random.Range excludes its maximum, so each index 0 to Count-1
            // can come up; an empty list throws.
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        public static void ensureFolderExists(string path)
        {
            if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        public static bool isPlayInTheFirstTime()
        {
            // True until setPlayedInTheFirstTime stores 1.
            return PlayerPrefs.GetInt(KEY_PLAYED_FIRST_TIME, 0) == 0;
        }

        public static void setPlayedInTheFirstTime()
        {
            PlayerPrefs.SetInt(KEY_PLAYED_FIRST_TIME, 1);
            PlayerPrefs.Save();
        }

        public static bool needShowChartBoostInterstitial()
        {
            // Milliseconds of local time counted from year 1; FromTicks only converts the tick
            // count.
            long now = (long)TimeSpan.FromTicks(DateTime.Now.Ticks).TotalMilliseconds;
            long last;
            // A missing or unparsable stored time becomes 0, making the elapsed time huge so only
            // the no-ads state can block.
            long.TryParse(PlayerPrefs.GetString(Constant.KEY_LAST_TIME_SHOW_CHARTBOOST, "0"), out last);
            return !IAPNoAds.noAdsIsActive() && now - last >= Config.TIME_TO_SHOW_CHART_BOOST;
        }
    }
}

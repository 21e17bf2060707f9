// The boot scene: the persistent objects that GameSystem starts the game with.
using System.Collections.Generic;
using Evvezo.Utils;
using Lean.Localization;
using QuaroNor;
using QuaroNor.Parse;
using QuaroNor.UI;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// BootScene builds one root, GameSystem, and every service below is a child of it, so all of
    /// them share that root's lifetime.
    /// </summary>
    public static class BootScene
    {
        public const string NAME = "Boot";
        const int COMBO_LEVEL_SOUNDS = 5;

        public static void build()
        {
            var root = Kit.make("GameSystem", null, typeof(GameSystem)).transform;

            var sound = Kit.make("SoundManager", root, typeof(AudioSource), typeof(SoundManager)).GetComponent<SoundManager>();
            sound.comboLevels = new List<AudioClip>();
            // Five clips, loaded from "sounds/combo0" up to "sounds/combo4" in index order, so
            // comboLevels[i] holds combo i.
            for (int i = 0; i < COMBO_LEVEL_SOUNDS; i++) sound.comboLevels.Add(Resources.Load<AudioClip>("sounds/combo" + i));

            Kit.make("SongPreviewer", root, typeof(SongPreviewer));
            Kit.make("ParseCloud", root, typeof(ParseCloud));

            var ads = Kit.make("AdsManager", root, typeof(IronSourceAdsManager), typeof(AdsService), typeof(AdsManager));
            // The AdsService is pointed by hand at the IronSourceAdsManager on the same object.
            ads.GetComponent<AdsService>().ironSourceManager = ads.GetComponent<IronSourceAdsManager>();

            Kit.make("GoogleAnalyticsV3", root, typeof(GoogleAnalyticsV3));
            Kit.make("LeanLocalization", root, typeof(LeanLocalization), typeof(LeanLocalizationLoader));
        }
    }
}

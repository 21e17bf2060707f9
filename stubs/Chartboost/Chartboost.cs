// Stand-in for the Chartboost Unity SDK (ad network not available here): ChartboostSDK.Chartboost.showInterstitial, shouldDisplayInterstitial, CBLocation.
// Nothing is fetched: an interstitial is always available. A shown interstitial is displayed at the end of the frame, after asking shouldDisplayInterstitial.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation HomeScreen = new CBLocation("Home Screen");
        readonly string name;

        CBLocation(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public static class Chartboost
    {
        // Stand-in only: locations where an interstitial was displayed, in order.
        public static readonly List<string> standInShown = new List<string>();

        public static event Func<CBLocation, bool> shouldDisplayInterstitial;

        // Stand-in only: nothing shown, no listeners left by earlier scenes.
        public static void standInReset()
        {
            standInShown.Clear();
            shouldDisplayInterstitial = null;
        }

        public static void showInterstitial(CBLocation location)
        {
            Action display = null;
            display = () =>
            {
                EngineHost.afterFrame -= display;
                if (shouldDisplayInterstitial == null || shouldDisplayInterstitial(location))
                    standInShown.Add(location.ToString());
            };
            EngineHost.afterFrame += display;
        }
    }
}

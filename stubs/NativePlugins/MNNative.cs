// Stand-in for the Mobile Native plugins (MNAndroidNative, MNIOSNative): a store rating page that would open is recorded and logged.
using System.Collections.Generic;
using UnityEngine;

public static class MNAndroidNative
{
    public static readonly List<string> openedPages = new List<string>();

    // Stand-in only: no page opened.
    public static void standInReset()
    {
        openedPages.Clear();
    }

    public static void RedirectStoreRatingPage(string url)
    {
        openedPages.Add(url);
        Debug.Log("MNAndroidNative: rating page " + url);
    }
}

public static class MNIOSNative
{
    public static readonly List<string> openedPages = new List<string>();

    // Stand-in only: no page opened.
    public static void standInReset()
    {
        openedPages.Clear();
    }

    public static void RedirectToAppStoreRatingPage(string appleId)
    {
        openedPages.Add(appleId);
        Debug.Log("MNIOSNative: App Store rating page " + appleId);
    }
}

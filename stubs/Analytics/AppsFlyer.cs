// Stand-in for the AppsFlyer SDK: logs its settings, records and logs rich events; nothing leaves the machine.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    public static readonly List<KeyValuePair<string, IDictionary<string, object>>> loggedEvents = new List<KeyValuePair<string, IDictionary<string, object>>>();
    static string appID;

    // Stand-in only: no app id, no events recorded.
    public static void standInReset()
    {
        appID = null;
        lock (loggedEvents) loggedEvents.Clear();
    }

    public static void setIsDebug(bool shouldEnable)
    {
        Debug.Log("AppsFlyer: debug " + shouldEnable);
    }

    public static void setAppID(string appId)
    {
        appID = appId;
    }

    public static void init(string key)
    {
        Debug.Log("AppsFlyer: init " + appID);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        SdkStandIn.record(loggedEvents, "AppsFlyer", eventName, eventValues.ToDictionary(p => p.Key, p => (object)p.Value));
    }
}

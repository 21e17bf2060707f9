// Stand-in for Unity Analytics (UnityEngine.Analytics): custom events are recorded and logged; nothing leaves the machine.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> loggedEvents = new List<KeyValuePair<string, IDictionary<string, object>>>();

        // Stand-in only: no events recorded.
        public static void standInReset()
        {
            lock (loggedEvents) loggedEvents.Clear();
        }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            SdkStandIn.record(loggedEvents, "UnityAnalytics", customEventName, eventData);
        }
    }
}

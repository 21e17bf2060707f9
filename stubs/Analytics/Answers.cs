// Stand-in for Fabric Answers (Fabric.Answers): custom events are recorded and logged; nothing leaves the machine.
using System.Collections.Generic;

namespace Fabric.Answers
{
    public static class Answers
    {
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> loggedEvents = new List<KeyValuePair<string, IDictionary<string, object>>>();

        // Stand-in only: no events recorded.
        public static void standInReset()
        {
            lock (loggedEvents) loggedEvents.Clear();
        }

        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null)
        {
            SdkStandIn.record(loggedEvents, "Answers", eventName, customAttributes);
        }
    }
}

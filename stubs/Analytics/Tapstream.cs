// Stand-in for the Tapstream SDK: fired events are recorded and logged; nothing leaves the machine.
using System.Collections.Generic;

public static class Tapstream
{
    public static readonly List<KeyValuePair<string, IDictionary<string, object>>> loggedEvents = new List<KeyValuePair<string, IDictionary<string, object>>>();

    // Stand-in only: no events recorded.
    public static void standInReset()
    {
        lock (loggedEvents) loggedEvents.Clear();
    }

    public class Event
    {
        internal readonly string name;
        internal readonly bool oneTimeOnly;
        internal readonly Dictionary<string, object> pairs = new Dictionary<string, object>();

        public Event(string name, bool oneTimeOnly)
        {
            this.name = name;
            this.oneTimeOnly = oneTimeOnly;
        }

        public void AddPair(string key, object value)
        {
            pairs[key] = value;
        }
    }

    public static void FireEvent(Event e)
    {
        lock (loggedEvents)
        {
            if (e.oneTimeOnly && loggedEvents.Exists(fired => fired.Key == e.name)) return;
        }
        SdkStandIn.record(loggedEvents, "Tapstream", e.name, e.pairs);
    }
}

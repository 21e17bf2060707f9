// Stand-in for the Google Analytics v3 plugin (GoogleAnalyticsV3 component, EventHitBuilder): event hits are recorded (category as the name) and logged; nothing leaves the machine.
using System.Collections.Generic;
using UnityEngine;

public class EventHitBuilder
{
    internal string category;
    internal string action;
    internal string label;
    internal long value;

    public EventHitBuilder SetEventCategory(string eventCategory)
    {
        category = eventCategory;
        return this;
    }

    public EventHitBuilder SetEventAction(string eventAction)
    {
        action = eventAction;
        return this;
    }

    public EventHitBuilder SetEventLabel(string eventLabel)
    {
        label = eventLabel;
        return this;
    }

    public EventHitBuilder SetEventValue(long eventValue)
    {
        value = eventValue;
        return this;
    }
}

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public static readonly List<KeyValuePair<string, IDictionary<string, object>>> loggedEvents = new List<KeyValuePair<string, IDictionary<string, object>>>();

    // Stand-in only: no events recorded.
    public static void standInReset()
    {
        lock (loggedEvents) loggedEvents.Clear();
    }

    public void LogEvent(EventHitBuilder builder)
    {
        SdkStandIn.record(loggedEvents, "GoogleAnalytics", builder.category, new Dictionary<string, object> { { "action", builder.action }, { "label", builder.label }, { "value", builder.value } });
    }
}

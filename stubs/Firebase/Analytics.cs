// Stand-in for Firebase Analytics (Firebase.Analytics): records and logs events; logs user properties and the current screen; nothing leaves the machine.
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name;
        internal readonly object value;

        public Parameter(string parameterName, string parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }

        public Parameter(string parameterName, long parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }
    }

    public static class FirebaseAnalytics
    {
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> loggedEvents = new List<KeyValuePair<string, IDictionary<string, object>>>();

        // Stand-in only: no events recorded.
        public static void standInReset()
        {
            lock (loggedEvents) loggedEvents.Clear();
        }

        public static void SetUserProperty(string name, string property)
        {
            // This only writes a log line; Firebase Analytics instead stores the user property and
            // attaches it to the events logged after it.
            Debug.Log("FirebaseAnalytics: user property " + name + "=" + property);
        }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Debug.Log("FirebaseAnalytics: screen " + screenName + " (" + screenClass + ")");
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            var values = new Dictionary<string, object>();
            foreach (Parameter parameter in parameters) values[parameter.name] = parameter.value;
            SdkStandIn.record(loggedEvents, "FirebaseAnalytics", name, values);
        }
    }
}

// Stand-in for Firebase Remote Config (Firebase.RemoteConfig): the game's defaults plus the "server" values that the host sets with setServerValue, fetched at once and used after ActivateFetched; nothing leaves the machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.RemoteConfig
{
    public static class FirebaseRemoteConfig
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<string, string> server = new Dictionary<string, string>();
        private static Dictionary<string, string> defaults = new Dictionary<string, string>();
        private static Dictionary<string, string> fetched;
        private static Dictionary<string, string> active = new Dictionary<string, string>();

        // Stand-in only: no server values, no defaults, nothing fetched or active.
        public static void standInReset()
        {
            lock (sync)
            {
                server.Clear();
                defaults = new Dictionary<string, string>();
                fetched = null;
                active = new Dictionary<string, string>();
            }
        }

        // The stand-in's own (not Firebase's): a value on the "server"; null removes it.
        public static void setServerValue(string key, object value)
        {
            lock (sync)
            {
                if (value == null) server.Remove(key);
                else server[key] = text(value);
            }
        }

        public static void SetDefaults(IDictionary<string, object> values)
        {
            var copy = new Dictionary<string, string>();
            foreach (var pair in values) copy[pair.Key] = text(pair.Value);
            lock (sync) defaults = copy;
        }

        /// <summary>
        /// Each call copies whatever server values are set at that moment and returns a task that
        /// has already completed. Firebase's own fetch goes to the network, and with its default
        /// cache expiration it may hand back cached values instead of fresh ones.
        /// </summary>
        public static Task FetchAsync()
        {
            lock (sync)
            {
                fetched = new Dictionary<string, string>(server);
                Debug.Log("FirebaseRemoteConfig: fetched " + fetched.Count + " values");
            }
            return Task.CompletedTask;
        }

        public static bool ActivateFetched()
        {
            lock (sync)
            {
                if (fetched == null) return false;
                active = fetched;
                fetched = null;
                return true;
            }
        }

        public static ConfigValue GetValue(string key)
        {
            string value;
            lock (sync)
            {
                if (!active.TryGetValue(key, out value) && !defaults.TryGetValue(key, out value)) value = string.Empty;
            }
            return new ConfigValue(value);
        }

        private static string text(object value)
        {
            if (value is bool) return (bool)value ? "true" : "false";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public struct ConfigValue
    {
        private static readonly string[] TRUE_VALUES = { "1", "true", "t", "yes", "y", "on" };

        public string StringValue { get; private set; }

        public long LongValue
        {
            get
            {
                long value;
                return long.TryParse(StringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
            }
        }

        public bool BooleanValue
        {
            get { return Array.IndexOf(TRUE_VALUES, StringValue.ToLowerInvariant()) >= 0; }
        }

        internal ConfigValue(string value)
        {
            StringValue = value;
        }
    }
}

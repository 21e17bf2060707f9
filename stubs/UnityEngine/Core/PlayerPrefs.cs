// Stand-in for Unity's UnityEngine.PlayerPrefs (engine not available here): a JSON file playerprefs.json under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;
        static readonly object gate = new object();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                string file = FilePath;
                if (values == null || loadedFrom != file)
                {
                    loadedFrom = file;
                    values = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) : null;
                    values = values ?? new Dictionary<string, object>();
                }
                return values;
            }
        }

        static void Set(string key, object value)
        {
            lock (gate)
            {
                Values[key] = value;
                // Each Set, DeleteKey and DeleteAll call here writes the whole file at once. Unity
                // keeps changes in memory until Save is called or the application quits.
                Save();
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (gate)
            {
                object v;
                if (!Values.TryGetValue(key, out v)) return defaultValue;
                if (typeof(T) == typeof(int)) return v is long l ? (T)(object)(int)l : defaultValue;
                if (typeof(T) == typeof(float)) return v is double d ? (T)(object)(float)d : defaultValue;
                return v is string ? (T)v : defaultValue;
            }
        }

        public static void SetInt(string key, int value) { Set(key, (long)value); }
        public static void SetFloat(string key, float value) { Set(key, (double)value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }

        public static void DeleteKey(string key)
        {
            lock (gate)
            {
                Values.Remove(key);
                Save();
            }
        }

        public static void DeleteAll()
        {
            lock (gate)
            {
                Values.Clear();
                Save();
            }
        }

        public static void Save()
        {
            lock (gate)
            {
                string file = FilePath;
                File.WriteAllText(file, JsonConvert.SerializeObject(Values));
            }
        }
    }
}

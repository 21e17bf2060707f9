// Stand-in for Unity's UnityEngine.Resources and TextAsset (engine not available here): files under EngineHost.resourcesPath, host prefabs, blank placeholders for missing art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] bytes) { data = bytes; }
        public byte[] bytes { get { return data; } }
        public string text { get { return new StreamReader(new MemoryStream(data), Encoding.UTF8, true).ReadToEnd(); } }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly Type[] placeholderTypes = { typeof(Sprite), typeof(Material), typeof(Texture), typeof(Texture2D), typeof(AudioClip) };
        static readonly string[] binaryExtensions = { ".wav", ".mp3", ".ogg", ".png", ".jpg", ".jpeg", ".mat", ".prefab" };

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        static Object Load(string path, Type type)
        {
            GameObject prefab;
            lock (EngineHost.sync) EngineHost.prefabs.TryGetValue(path, out prefab);
            if (prefab != null)
            {
                if (type.IsInstanceOfType(prefab)) return prefab;
                if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
            }
            lock (cache)
            {
                Object found;
                if (cache.TryGetValue((path, type), out found) && found) return found;
                found = LoadFile(path, type);
                if (found != null) cache[(path, type)] = found;
                return found;
            }
        }

        internal static void ClearCache() { lock (cache) cache.Clear(); }

        static Object LoadFile(string path, Type type)
        {
            string name = Path.GetFileName(path), dir = Path.Combine(EngineHost.resourcesPath, Path.GetDirectoryName(path) ?? "");
            string[] files = Directory.Exists(dir)
                ? Directory.GetFiles(dir).Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase)).ToArray()
                : new string[0];
            bool wantsClip = type == typeof(AudioClip) || type == typeof(Object);
            string wav = files.FirstOrDefault(f => Path.GetExtension(f).ToLowerInvariant() == ".wav");
            // Only .wav files become AudioClips in this stub, so a clip request for an .mp3 or
            // .ogg gets the blank placeholder below. Unity imports those formats as clips too.
            if (wav != null && wantsClip) return AudioClip.FromBytes(name, File.ReadAllBytes(wav));
            string textFile = files.FirstOrDefault(f => !binaryExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()));
            if (textFile != null && type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(File.ReadAllBytes(textFile)) { name = name };
            // For a missing Sprite, Material, Texture, Texture2D or AudioClip, this stub returns a
            // blank object with the requested name. Unity's Resources.Load returns null for a
            // missing asset.
            return placeholderTypes.Contains(type) ? Placeholder(type, name) : null;
        }

        static Object Placeholder(Type type, string name)
        {
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }
    }
}

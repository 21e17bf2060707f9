// Stand-in for the Unity player (engine not available here): the host surface that drives the loop, scenes, prefabs and input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal sealed class SceneData
        {
            public string name, path;
            public bool loaded;
        }

        sealed class PendingLoad
        {
            public string path;
            public LoadSceneMode mode;
            public AsyncOperation op;
        }

        internal static readonly object sync = new object();
        static readonly List<GameObject> registry = new List<GameObject>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        static readonly List<PendingLoad> pendingLoads = new List<PendingLoad>();
        static readonly List<AsyncOperation> pendingUnloads = new List<AsyncOperation>();
        static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static readonly SceneData prefabScene = new SceneData { name = "<prefab>" };
        internal static readonly SceneData dontDestroyScene = new SceneData { name = "DontDestroyOnLoad", loaded = true };
        static SceneData untitled = new SceneData { name = "" }, activeScene, building;
        static int deferring;
        static bool quitSent;
        internal static int frameCount;
        internal static double now;
        internal static bool quitRequested;

        public static float frameTime = 1f / 60f;
        /// <summary>
        /// Fixed at Android unless the host sets it, whereas Unity reports the platform the player
        /// actually runs on.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;
        /// <summary>
        /// A fixed folder under the system temp path, not the per-application location Unity
        /// chooses.
        /// </summary>
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-stand-in", "persistent");
        public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");
        public static string streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "Assets", "StreamingAssets");
        public static List<string> errors = new List<string>();
        public static List<string> log = new List<string>();
        internal static event Action afterFrame;

        public static IEnumerable<string> loadedScenes { get { lock (sync) return scenes.Select(s => s.name).ToArray(); } }

        public static void RegisterScene(string name, Action build) { lock (sync) builders[name] = build; }

        public static void RegisterPrefab(string resourcesPath, GameObject prefab)
        {
            MarkAsPrefab(prefab);
            lock (sync) prefabs[resourcesPath] = prefab;
        }

        public static void MarkAsPrefab(GameObject go)
        {
            go.transform.SetParent(null, false);
            go.sceneData = prefabScene;
        }

        // Runs build with every new GameObject outside scenes and the loop (no Awake/OnEnable), marks and returns its result.
        public static GameObject Prefab(Func<GameObject> build)
        {
            SceneData saved = building;
            building = prefabScene;
            try
            {
                GameObject go = build();
                MarkAsPrefab(go);
                return go;
            }
            finally { building = saved; }
        }

        public static void Tap(Vector2 screenPoint)
        {
            Input.mousePositionRaw = screenPoint;
            Input.downFrame = frameCount + 1;
        }

        public static void PressBack() { Input.escapeFrame = frameCount + 1; }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / frameTime - 1e-4);
            for (int i = 0; i < frames; i++) Frame();
        }

        public static bool RunUntil(Func<bool> cond, float maxSeconds)
        {
            double end = now + maxSeconds;
            while (!cond())
            {
                if (now >= end - 1e-6) return false;
                Frame();
            }
            return true;
        }

        public static void Frame()
        {
            frameCount++;
            // Simulated time advances by exactly frameTime every frame, unlike Unity, where frame
            // length depends on how long frames really take.
            now += frameTime;
            ProcessLoads();
            GameObject[] objects = LiveObjects();
            foreach (GameObject go in objects)
                foreach (Component c in go.ComponentsSnapshot())
                    if (c.awoken && !c.started && c.enabledForMessages && Runs(c))
                    {
                        c.started = true;
                        Messages.Send(c, "Start");
                    }
            SendAll(objects, "Update");
            Coroutines.RunAll();
            SendAll(objects, "LateUpdate");
            foreach (Action hook in afterFrame?.GetInvocationList() ?? new Delegate[0])
                try { hook(); }
                catch (Exception ex) { Debug.LogException(ex); }
            ProcessDestroys();
            if (quitRequested && !quitSent)
            {
                quitSent = true;
                SendAll(LiveObjects(), "OnApplicationQuit");
            }
        }

        static bool Runs(Component c) { return !c.destroyed && c.go.isLive && c.go.activeInHierarchy; }

        static void SendAll(GameObject[] objects, string message)
        {
            foreach (GameObject go in objects)
                foreach (Component c in go.ComponentsSnapshot())
                    if (c.started && c.enabledForMessages && Runs(c)) Messages.Send(c, message);
        }

        public static void Reset()
        {
            foreach (GameObject go in LiveObjects()) if (go.transform.parent == null) DestroyNow(go);
            lock (sync)
            {
                foreach (GameObject go in registry) go.destroyed = true;
                registry.Clear();
                pendingDestroys.Clear();
                pendingLoads.Clear();
                pendingUnloads.Clear();
                scenes.Clear();
                builders.Clear();
                prefabs.Clear();
            }
            lock (log)
            {
                errors.Clear();
                log.Clear();
            }
            Coroutines.Clear();
            SdkStandIn.clear();
            Resources.ClearCache();
            untitled = new SceneData { name = "" };
            activeScene = building = null;
            deferring = 0;
            frameCount = 0;
            now = 0;
            quitRequested = quitSent = false;
            Input.downFrame = Input.escapeFrame = -1;
            PlayerPrefs.DeleteAll();
        }

        // ---- objects ----
        internal static void Register(GameObject go)
        {
            lock (sync)
            {
                go.sceneData = building ?? activeScene ?? untitled;
                registry.Add(go);
            }
        }

        internal static GameObject[] LiveObjects()
        {
            GameObject[] all;
            lock (sync) all = registry.ToArray();
            return all.Where(g => g.isLive).ToArray();
        }

        internal sealed class DeferScope : IDisposable { public void Dispose() { deferring--; } }
        internal static IDisposable Deferring() { deferring++; return new DeferScope(); }

        // Sends Awake / OnEnable / OnDisable to match the current active and enabled state.
        internal static void Refresh(GameObject go)
        {
            if (deferring > 0 || go.destroyed) return;
            if (!go.activeInHierarchy) Coroutines.StopOwnedBy(go);
            foreach (Component c in go.ComponentsSnapshot()) RefreshComponent(c);
            foreach (Transform child in go.transform) Refresh(child.gameObject);
        }

        internal static void RefreshComponent(Component c)
        {
            if (deferring > 0 || c.destroyed) return;
            if (!c.awoken && Runs(c))
            {
                c.awoken = true;
                Messages.Send(c, "Awake");
            }
            bool on = c.awoken && c.enabledForMessages && Runs(c);
            if (on && !c.onEnabled)
            {
                c.onEnabled = true;
                Messages.Send(c, "OnEnable");
            }
            else if (!on && c.onEnabled)
            {
                c.onEnabled = false;
                Messages.Send(c, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float t) { lock (sync) pendingDestroys.Add(new KeyValuePair<Object, double>(obj, now + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
                return;
            }
            var comps = new List<Component>();
            var gos = new List<GameObject>();
            if (obj is GameObject root)
            {
                Collect(root.transform, gos, comps);
                root.transform.Detach();
            }
            else if (obj is Component c) comps.Add(c);
            foreach (Component c in comps)
                if (c.onEnabled && !c.destroyed)
                {
                    c.onEnabled = false;
                    Messages.Send(c, "OnDisable");
                }
            foreach (Component c in comps)
            {
                if (c.awoken && !c.destroyed) Messages.Send(c, "OnDestroy");
                c.destroyed = true;
                if (c is MonoBehaviour mb) Coroutines.Stop(mb, r => true);
                if (gos.Count == 0) c.go.RemoveComponent(c);
            }
            foreach (GameObject go in gos) go.destroyed = true;
            obj.destroyed = true;
        }

        static void Collect(Transform t, List<GameObject> gos, List<Component> comps)
        {
            gos.Add(t.gameObject);
            comps.AddRange(t.gameObject.ComponentsSnapshot());
            foreach (Transform child in t) Collect(child, gos, comps);
        }

        static void ProcessDestroys()
        {
            KeyValuePair<Object, double>[] due;
            AsyncOperation[] unloads;
            lock (sync)
            {
                due = pendingDestroys.Where(p => p.Value <= now + 1e-6).ToArray();
                pendingDestroys.RemoveAll(p => p.Value <= now + 1e-6);
                unloads = pendingUnloads.ToArray();
                pendingUnloads.Clear();
            }
            foreach (var p in due) DestroyNow(p.Key);
            foreach (AsyncOperation op in unloads) op.isDone = true;
            lock (sync) registry.RemoveAll(g => g.destroyed);
        }

        // ---- scenes ----
        static string LastSegment(string path) { return path.Substring(path.LastIndexOf('/') + 1); }

        static Action FindBuilder(string path)
        {
            lock (sync)
            {
                Action b;
                if (builders.TryGetValue(path, out b)) return b;
                string last = LastSegment(path);
                return builders.Where(kv => LastSegment(kv.Key) == last).Select(kv => kv.Value).FirstOrDefault();
            }
        }

        internal static AsyncOperation QueueLoad(string path, LoadSceneMode mode)
        {
            var l = new PendingLoad { path = path, mode = mode, op = new AsyncOperation() };
            lock (sync) pendingLoads.Add(l);
            return l.op;
        }

        static void ProcessLoads()
        {
            PendingLoad[] loads;
            lock (sync)
            {
                loads = pendingLoads.ToArray();
                pendingLoads.Clear();
            }
            foreach (PendingLoad l in loads)
            {
                if (l.mode == LoadSceneMode.Single)
                {
                    foreach (GameObject go in LiveObjects())
                        if (go.transform.parent == null && go.sceneData != dontDestroyScene) DestroyNow(go);
                    lock (sync)
                    {
                        foreach (SceneData s in scenes) s.loaded = false;
                        scenes.Clear();
                    }
                }
                var sd = new SceneData { name = LastSegment(l.path), path = l.path };
                lock (sync) scenes.Add(sd);
                if (l.mode == LoadSceneMode.Single || activeScene == null) activeScene = sd;
                Action build = FindBuilder(l.path);
                // A scene that was never registered still loads here, as an empty scene; Unity
                // logs an error for a scene missing from the build and loads nothing.
                if (build == null) Debug.Log("Scene '" + l.path + "' is not registered: loaded as an empty scene");
                SceneData saved = building;
                building = sd;
                deferring++;
                try { build?.Invoke(); }
                catch (Exception ex) { Debug.LogException(ex); }
                finally
                {
                    deferring--;
                    building = saved;
                }
                sd.loaded = true;
                foreach (GameObject go in LiveObjects()) foreach (Component c in go.ComponentsSnapshot()) RefreshComponent(c);
                l.op.isDone = true;
            }
        }

        /// <summary>
        /// Unloading the only loaded scene goes ahead here and leaves activeScene null, whereas
        /// Unity refuses to unload the last loaded scene, logs an error and returns null.
        /// </summary>
        internal static AsyncOperation Unload(string nameOrPath)
        {
            SceneData sd = FindScene(nameOrPath);
            if (sd == null)
            {
                Debug.LogWarning("Scene to unload is invalid: " + nameOrPath);
                return null;
            }
            var op = new AsyncOperation();
            lock (sync)
            {
                sd.loaded = false;
                scenes.Remove(sd);
                pendingUnloads.Add(op);
            }
            if (activeScene == sd) activeScene = scenes.FirstOrDefault();
            foreach (GameObject go in LiveObjects())
                if (go.transform.parent == null && go.sceneData == sd) ScheduleDestroy(go, 0f);
            return op;
        }

        internal static SceneData FindScene(string nameOrPath)
        {
            lock (sync) return scenes.FirstOrDefault(s => s.path == nameOrPath) ?? scenes.FirstOrDefault(s => s.name == LastSegment(nameOrPath));
        }
    }
}

// Stand-in for Unity's UnityEngine.GameObject (engine not available here): components, activation, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        bool activeSelfRaw = true;
        internal EngineHost.SceneData sceneData;
        Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            SetName(name);
            tr = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            tr.go = this;
            lock (EngineHost.sync) this.components.Add(tr);
            EngineHost.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted here; Unity throws when the tag is not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is accepted here; Unity requires a layer from 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelfRaw; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = tr; t != null; t = t.parent) if (!t.go.activeSelfRaw) return false;
                return true;
            }
        }
        internal bool isLive { get { return !destroyed && tr.root.go.sceneData != EngineHost.prefabScene; } }

        public void SetActive(bool value)
        {
            if (activeSelfRaw == value) return;
            activeSelfRaw = value;
            EngineHost.Refresh(this);
        }
        internal void SetActiveRaw(bool value) { activeSelfRaw = value; }

        internal Component[] ComponentsSnapshot() { lock (EngineHost.sync) return components.ToArray(); }
        internal void RemoveComponent(Component c) { lock (EngineHost.sync) components.Remove(c); }
        internal void ReplaceTransform(Transform t) { lock (EngineHost.sync) components[0] = tr = t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.type) == null) AddComponent(rc.type);
            if (type == typeof(Transform)) return tr;
            if (type == typeof(RectTransform))
            {
                if (!(tr is RectTransform)) tr.ReplaceWith(new RectTransform());
                return tr;
            }
            Component c = AttachRaw(type);
            EngineHost.RefreshComponent(c);
            return c;
        }

        internal Component AttachRaw(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            lock (EngineHost.sync) components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in ComponentsSnapshot()) if (c is T t && !c.destroyed) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in ComponentsSnapshot()) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>() { return ComponentsSnapshot().Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(tr, list, includeInactive);
            return list.ToArray();
        }
        void Collect<T>(Transform t, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !t.go.activeSelf && t != transform) return; // the object itself is searched even when inactive, as Unity does
            foreach (Component c in t.go.ComponentsSnapshot()) if (c is T x && !c.destroyed) list.Add(x);
            foreach (Transform child in t) Collect(child, list, includeInactive);
        }
        internal T GetComponentInParent<T>()
        {
            if (!activeInHierarchy) return default(T);
            for (Transform t = tr; t != null; t = t.parent)
            {
                T c = t.go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject go in EngineHost.LiveObjects())
            {
                if (go.name != parts[0] || !go.activeInHierarchy) continue;
                if (parts.Length == 1) return go;
                if (rooted && go.tr.parent != null) continue;
                Transform found = go.tr.Find(parts[1]);
                if (found != null && found.go.activeInHierarchy) return found.go;
            }
            return null;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (Component c in ComponentsSnapshot())
                    if (!c.destroyed && Messages.Find(c.GetType(), methodName, value) != null)
                    {
                        received = true;
                        Messages.Call(c, methodName, value);
                    }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}

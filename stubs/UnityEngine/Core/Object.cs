// Stand-in for Unity's UnityEngine.Object (engine not available here): names, Unity null, Instantiate (hierarchy clone with re-pointed references), Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        int id = Interlocked.Increment(ref lastId);
        string objName;
        internal bool destroyed;

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return objName; }
        internal virtual void SetName(string value) { objName = value; }
        /// <summary>
        /// GetInstanceID is internal in this stub, while Unity exposes it publicly.
        /// </summary>
        internal int GetInstanceID() { return id; }
        public override int GetHashCode() { return id; }
        public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineHost.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            EngineHost.DestroyNow(obj);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // For a component or a child object, this stub makes its whole root survive scene
            // loads. Unity applies DontDestroyOnLoad only to root GameObjects and logs a warning
            // for others.
            if (go != null) go.transform.root.gameObject.sceneData = EngineHost.dontDestroyScene;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindAll(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindAll(typeof(T)).Cast<T>().ToArray(); }

        static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in EngineHost.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.ComponentsSnapshot())
                    if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        // Cloning: hierarchy, components and fields; references into the original hierarchy are re-pointed.
        static Object Clone(Object original, Transform parent, bool worldSpace)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // This stub copies a non-GameObject original, such as a ScriptableObject,
                // shallowly, so its arrays, lists and other reference fields stay shared with the
                // original. Unity's Instantiate copies its serialized data into new instances.
                Object copy = (Object)original.MemberwiseClone();
                copy.id = Interlocked.Increment(ref lastId);
                copy.SetName(original.name + "(Clone)");
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone;
            Transform src = srcGo.transform;
            using (EngineHost.Deferring())
            {
                clone = CloneTree(srcGo, map, pairs);
                foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
                Transform t = clone.transform;
                if (parent != null && !worldSpace)
                {
                    t.SetParent(parent, false);
                }
                else
                {
                    t.localPosition = src.position;
                    t.localRotation = src.rotation;
                    if (parent != null) t.SetParent(parent, true);
                }
                clone.name = srcGo.name + "(Clone)";
            }
            EngineHost.Refresh(clone);
            return original is Component ? (Object)map[original] : clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.SetActiveRaw(src.activeSelf);
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            foreach (Component c in src.ComponentsSnapshot())
            {
                Component cc = c is Transform ? go.transform : go.AttachRaw(c.GetType());
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in src.transform)
                CloneTree(child.gameObject, map, pairs).transform.SetParent(go.transform, false);
            return go;
        }

        static readonly HashSet<Type> engineTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform) };

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Transform ft) ft.CopyTo((Transform)to);
            if (from is Behaviour fb) ((Behaviour)to).enabledRaw = fb.enabledRaw;
            for (Type t = from.GetType(); !engineTypes.Contains(t); t = t.BaseType)
                CopyDeclared(t, from, to, map);
        }

        static void CopyDeclared(Type t, object from, object to, Dictionary<object, object> map)
        {
            // This stub copies every instance field declared below the engine base types,
            // including private and unserialized ones, and CopyValue shares any class instance
            // that is not a list, dictionary, array, delegate or [Serializable] object. Unity's
            // Instantiate copies only serialized fields and leaves the others at their initial
            // values.
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            object mapped;
            if (map.TryGetValue(v, out mapped)) return mapped;
            if (v is Object) return v;
            if (v is Delegate d) return Repoint(d, map);
            Type type = v.GetType();
            if (v is Array a)
            {
                Array na = (Array)a.Clone();
                map[v] = na;
                for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            Type def = type.IsGenericType ? type.GetGenericTypeDefinition() : null;
            if (def == typeof(List<>) || def == typeof(Dictionary<,>))
            {
                object nc = Activator.CreateInstance(type);
                map[v] = nc;
                if (v is IList src) foreach (object e in src) ((IList)nc).Add(CopyValue(e, map));
                else foreach (DictionaryEntry e in (IDictionary)v) ((IDictionary)nc)[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
                return nc;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) || v is Events.UnityEventBase)
            {
                object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
                map[v] = copy;
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType) CopyDeclared(t, v, copy, map);
                return copy;
            }
            return v;
        }

        static Delegate Repoint(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate part in d.GetInvocationList())
            {
                object target;
                Delegate np = part.Target != null && map.TryGetValue(part.Target, out target)
                    ? Delegate.CreateDelegate(part.GetType(), target, part.Method) : part;
                result = Delegate.Combine(result, np);
            }
            return result;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}

// Stand-in for Unity's yield instructions, coroutine scheduler and script messages (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal Coroutines.Routine routine;
    }

    public class AsyncOperation : YieldInstruction
    {
        bool done;
        Action<AsyncOperation> onCompleted;
        public bool isDone
        {
            get { return done; }
            internal set
            {
                if (done == value) return;
                done = value;
                if (!value) return;
                try { onCompleted?.Invoke(this); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }
        public event Action<AsyncOperation> completed
        {
            add { if (done) value(this); else onCompleted += value; }
            remove { onCompleted -= value; }
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    internal static class Coroutines
    {
        internal sealed class Routine
        {
            public MonoBehaviour owner;
            public string name;
            public Coroutine handle;
            public bool isInvoke, done;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object wait;
            public int yieldFrame;
            public double waitUntil;
        }

        static readonly List<Routine> all = new List<Routine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator e)
        {
            if (e == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var r = new Routine { owner = owner, handle = new Coroutine() };
            r.handle.routine = r;
            r.stack.Push(e);
            lock (EngineHost.sync) all.Add(r);
            Step(r);
            return r.handle;
        }

        internal static void Stop(MonoBehaviour owner, Func<Routine, bool> match)
        {
            lock (EngineHost.sync) foreach (Routine r in all) if (r.owner == (object)owner && match(r)) r.done = true;
        }

        internal static void StopOwnedBy(GameObject go)
        {
            lock (EngineHost.sync) foreach (Routine r in all) if ((object)r.owner.go == go) r.done = true;
        }

        internal static void Clear() { lock (EngineHost.sync) all.Clear(); }

        // Runs every routine that is ready.
        internal static void RunAll()
        {
            Routine[] snapshot;
            lock (EngineHost.sync)
            {
                all.RemoveAll(r => r.done);
                snapshot = all.ToArray();
            }
            foreach (Routine r in snapshot)
            {
                if (r.done) continue;
                if (r.owner.destroyed || !r.owner.go.isLive || !r.owner.go.activeInHierarchy) { r.done = true; continue; }
                if (Ready(r)) Step(r);
            }
        }

        static bool Ready(Routine r)
        {
            object w = r.wait;
            if (EngineHost.frameCount <= r.yieldFrame) return false;
            // The wait is timed on the host's simulated clock, which each Frame moves by exactly
            // frameTime with no time scale applied, whereas Unity's WaitForSeconds follows scaled
            // game time. For example, with frameTime 1/60, a routine that yields
            // WaitForSeconds(0.1f) at now = 0 resumes on frame 6, when now reaches 0.1 within the
            // 1e-6 tolerance.
            if (w is WaitForSeconds) return EngineHost.now >= r.waitUntil - 1e-6;
            if (w is AsyncOperation op) return op.isDone;
            if (w is Coroutine c) return c.routine.done;
            return true;
        }

        static void Step(Routine r)
        {
            while (!r.done)
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    r.done = true;
                    return;
                }
                if (r.done) return;
                if (!more)
                {
                    r.stack.Pop();
                    if (r.stack.Count == 0) r.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    r.stack.Push(nested);
                    continue;
                }
                r.wait = y;
                r.yieldFrame = EngineHost.frameCount;
                if (y is WaitForSeconds ws) r.waitUntil = EngineHost.now + ws.seconds;
                return;
            }
        }
    }

    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Candidates(Type type, string name)
        {
            lock (cache)
            {
                MethodInfo[] found;
                if (!cache.TryGetValue((type, name), out found))
                {
                    var list = new List<MethodInfo>();
                    for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                        list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
                    cache[(type, name)] = found = list.ToArray();
                }
                return found;
            }
        }

        internal static MethodInfo Find(Type type, string name, object arg)
        {
            MethodInfo none = null;
            foreach (MethodInfo m in Candidates(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { if (none == null) none = m; continue; }
                Type pt = ps[0].ParameterType;
                if (arg == null ? !pt.IsValueType : pt.IsInstanceOfType(arg)) return m;
            }
            return none;
        }

        // Calls the named message on c (errors are logged, as Unity does); returns what the method returned.
        internal static object Call(Component c, string name, object arg)
        {
            MethodInfo m = Find(c.GetType(), name, arg);
            if (m == null) return null;
            try { return m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex);
                return null;
            }
        }

        // Lifecycle message (Awake, Start, Update...): a Start that returns IEnumerator runs as a coroutine.
        internal static void Send(Component c, string name)
        {
            if (Find(c.GetType(), name, null) == null) return;
            object r = Call(c, name, null);
            if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
        }
    }
}

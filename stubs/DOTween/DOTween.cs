// Stand-in for DOTween's DG.Tweening core (package not available here): tweens run on the engine stand-in's simulated clock.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    /// <summary>
    /// This stub defines only six eases; DOTween's Ease enum has many more.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad, InBack, OutBack, InExpo }
    /// <summary>
    /// LoopType here lacks DOTween's Incremental mode.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    /// <summary>
    /// Only Fast exists here; DOTween's RotateMode also offers FastBeyond360 and the axis-add
    /// modes.
    /// </summary>
    public enum RotateMode { Fast }

    public class Tweener
    {
        internal object target, id;
        internal bool dead, wrap;
        readonly Func<float[]> get;
        readonly Action<float[]> set;
        float[] start, end;
        float duration, delay, elapsed;
        Ease ease = Ease.OutQuad;
        int loops = 1;
        LoopType loopType;
        bool relative, isFrom, speedBased, started;
        TweenCallback onStart;
        public TweenCallback onComplete;

        internal Tweener(object target, Func<float[]> get, Action<float[]> set, float[] end, float duration)
        {
            this.target = target;
            this.get = get;
            this.set = set;
            this.end = end;
            this.duration = duration;
            DOTween.Add(this);
        }

        public Tweener SetDelay(float delay) { this.delay = delay; return this; }
        public Tweener SetEase(Ease ease) { this.ease = ease; return this; }
        public Tweener SetId(object id) { this.id = id; return this; }
        public Tweener SetLoops(int loops, LoopType loopType = LoopType.Restart) { this.loops = loops; this.loopType = loopType; return this; }
        public Tweener SetRelative(bool isRelative = true) { relative = isRelative; return this; }
        public Tweener SetSpeedBased() { speedBased = true; return this; }
        public Tweener OnStart(TweenCallback action) { onStart = action; return this; }
        public Tweener OnComplete(TweenCallback action) { onComplete = action; return this; }
        public Tweener From() { return From(false); }
        public Tweener From(bool isRelative) { return From(end, isRelative); }

        public Tweener From(float fromValue)
        {
            var f = new float[end.Length];
            for (int i = 0; i < f.Length; i++) f[i] = fromValue;
            return From(f, false);
        }

        // The target jumps to the from-value now and animates back to where it was.
        Tweener From(float[] from, bool isRelative)
        {
            var cur = get();
            from = (float[])from.Clone();
            if (isRelative) for (int i = 0; i < from.Length; i++) from[i] += cur[i];
            start = from;
            end = cur;
            isFrom = true;
            set(from);
            return this;
        }

        void Begin()
        {
            started = true;
            if (!isFrom)
            {
                start = get();
                if (relative) for (int i = 0; i < end.Length; i++) end[i] += start[i];
            }
            float dist = 0;
            for (int i = 0; i < end.Length; i++)
            {
                if (wrap) end[i] = start[i] + ((end[i] - start[i]) % 360 + 540) % 360 - 180;
                dist += (end[i] - start[i]) * (end[i] - start[i]);
            }
            if (speedBased) duration = (float)Math.Sqrt(dist) / duration;
            DOTween.Call(onStart);
        }

        internal void Step(float dt)
        {
            if (target is UnityEngine.Object o && o == null) { dead = true; return; }
            if (!started)
            {
                delay -= dt;
                if (delay > 0) return;
                dt = -delay;
                Begin();
                if (dead) return;
            }
            elapsed += dt;
            if (duration <= 0 || loops >= 0 && elapsed >= Math.Max(loops, 1) * duration) { Finish(); return; }
            float n = (float)Math.Floor(elapsed / duration), f = elapsed / duration - n;
            Apply(loopType == LoopType.Yoyo && n % 2 == 1 ? 1 - f : f);
        }

        internal void Finish()
        {
            if (!started) Begin();
            dead = true;
            Apply(loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0 ? 0 : 1);
            DOTween.Call(onComplete);
        }

        void Apply(float t)
        {
            const float s = 1.70158f;
            float k;
            switch (ease)
            {
                case Ease.Linear: k = t; break;
                case Ease.InQuad: k = t * t; break;
                case Ease.InBack: k = t * t * ((s + 1) * t - s); break;
                case Ease.OutBack: k = (t - 1) * (t - 1) * ((s + 1) * (t - 1) + s) + 1; break;
                case Ease.InExpo: k = t == 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1)); break;
                default: k = t * (2 - t); break;
            }
            var v = new float[end.Length];
            for (int i = 0; i < v.Length; i++) v[i] = t == 1 ? end[i] : t == 0 ? start[i] : start[i] + (end[i] - start[i]) * k;
            try { set(v); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public static class DOTween
    {
        static readonly List<Tweener> tweens = new List<Tweener>();
        static Runner runner;

        internal static void Add(Tweener t)
        {
            if (runner == null)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            tweens.Add(t);
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            if (targetOrId == null) return n;
            foreach (var t in tweens.ToArray())
            {
                if (t.dead || t.target != targetOrId && (t.id == null || !targetOrId.Equals(t.id))) continue;
                n++;
                if (complete) t.Finish();
                else t.dead = true;
            }
            return n;
        }

        internal static void Call(TweenCallback c)
        {
            try { if (c != null) c(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal sealed class Runner : MonoBehaviour
        {
            void Update()
            {
                foreach (var t in tweens.ToArray())
                {
                    if (t.dead) continue;
                    try { t.Step(Time.deltaTime); }
                    catch (Exception e) { t.dead = true; Debug.LogException(e); }
                }
                tweens.RemoveAll(t => t.dead);
            }

            void OnDestroy()
            {
                if (ReferenceEquals(runner, this)) { tweens.Clear(); runner = null; }
            }
        }
    }

    public static class DOVirtual
    {
        /// <summary>
        /// Here the delay runs on scaled Time.deltaTime, whereas DOTween's DelayedCall ignores time
        /// scale by default.
        /// </summary>
        public static Tweener DelayedCall(float delay, TweenCallback callback)
        {
            return new Tweener(null, () => new float[0], v => { }, new float[0], 0).SetDelay(delay).OnComplete(callback);
        }

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float x = from;
            return new Tweener(null, () => new[] { x }, v => { x = v[0]; onVirtualUpdate(x); }, new[] { to }, duration);
        }
    }
}

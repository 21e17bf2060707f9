// Stand-in for Unity's UnityEngine.Physics, Collider, BoxCollider, SphereCollider and RaycastHit (engine not available here): rays and trigger overlaps against world-space boxes and spheres.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
        public Collider() { Physics.Touch(); }

        // World volume: a box (axes and half sizes) or, when radius >= 0, a sphere.
        internal virtual void World(out Vector3 c, out Quaternion q, out Vector3 h, out float radius) { c = transform.position; q = transform.rotation; h = Vector3.zero; radius = -1; }
    }

    // A unit cube about the object's origin.
    public class BoxCollider : Collider
    {
        /// <summary>
        /// Unity's BoxCollider has center and size settings. This stub has neither, so the box is
        /// always the object's lossy scale about its position.
        /// </summary>
        internal override void World(out Vector3 c, out Quaternion q, out Vector3 h, out float radius)
        {
            Vector3 s = transform.lossyScale;
            c = transform.position; q = transform.rotation; radius = -1;
            h = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) * 0.5f;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        /// <summary>
        /// This stub has no center offset, unlike Unity's SphereCollider, so the sphere always sits
        /// at the transform's position.
        /// </summary>
        internal override void World(out Vector3 c, out Quaternion q, out Vector3 h, out float r)
        {
            Vector3 s = transform.lossyScale;
            c = transform.position; q = transform.rotation; h = Vector3.zero;
            r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
        }
    }

    public struct RaycastHit
    {
        /// <summary>
        /// Unity exposes distance and collider publicly and also gives point and normal. In this
        /// stub they are internal and only these two are filled.
        /// </summary>
        internal float distance;
        internal Collider collider;
        public Transform transform => collider != null ? collider.transform : null;
    }

    struct Vol
    {
        public Collider col;
        public Vector3 c, h;
        public Quaternion q;
        public float r;
        public Bounds box;
        public Vol(Collider k) { col = k; k.World(out c, out q, out h, out r); box = r >= 0 ? new Bounds(c, Vector3.one * 2 * r) : Bounds.OBB(c, q, h); }
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static Physics() { EngineHost.afterFrame += Step; }
        internal static void Touch() { }

        static List<Vol> Active()
        {
            var list = new List<Vol>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                list.Add(new Vol(c));
            return list;
        }

        // Rays starting inside a volume don't hit it, as in Unity.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            bool any = false;
            foreach (RaycastHit h in RaycastAll(origin, direction, maxDistance))
                if (!any || h.distance < hitInfo.distance) { hitInfo = h; any = true; }
            return any;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            var hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            if (d == Vector3.zero) return hits.ToArray();
            foreach (Vol v in Active())
            {
                Vector3 c = v.c, h = v.h;
                Quaternion q = v.q;
                float r = v.r, t;
                if (r >= 0)
                {
                    Vector3 m = origin - c;
                    float b = Vector3.Dot(m, d), cc = m.sqrMagnitude - r * r, disc = b * b - cc;
                    if (cc <= 0 || b > 0 || disc < 0) continue;
                    t = -b - (float)Math.Sqrt(disc);
                }
                else
                {
                    Quaternion inv = Quaternion.Inverse(q);
                    Vector3 o = inv * (origin - c), ld = inv * d;
                    float tin = float.NegativeInfinity, tout = float.PositiveInfinity;
                    bool miss = false;
                    for (int i = 0; i < 3 && !miss; i++)
                    {
                        if (Math.Abs(ld[i]) < 1e-8f) { miss = Math.Abs(o[i]) > h[i]; continue; }
                        float t1 = (-h[i] - o[i]) / ld[i], t2 = (h[i] - o[i]) / ld[i];
                        if (t1 > t2) (t1, t2) = (t2, t1);
                        tin = Math.Max(tin, t1);
                        tout = Math.Min(tout, t2);
                        miss = tin > tout;
                    }
                    if (miss || tin < 0) continue;
                    t = tin;
                }
                if (t <= maxDistance) hits.Add(new RaycastHit { distance = t, collider = v.col });
            }
            return hits.ToArray();
        }

        // Each frame: OnTriggerEnter to both objects of every pair, one a trigger, whose volumes start to overlap.
        static void Step()
        {
            // Unity also sends OnTriggerStay and OnTriggerExit and needs a Rigidbody on one
            // collider of the pair. This stub sends only OnTriggerEnter and needs no Rigidbody.
            List<Vol> all = Active();
            var now = new HashSet<(Collider, Collider)>();
            var entered = new List<(Collider, Collider)>();
            foreach (Vol va in all)
            {
                Collider a = va.col;
                if (!a.isTrigger) continue;
                foreach (Vol vb in all)
                {
                    Collider b = vb.col;
                    if (a == b || a.gameObject == b.gameObject || (b.isTrigger && b.GetInstanceID() < a.GetInstanceID())) continue;
                    if (!va.box.Intersects(vb.box) || !Overlap(va, vb)) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) entered.Add((a, b));
                }
            }
            touching = now;
            foreach (var (a, b) in entered)
            {
                if (a != null && b != null && a.gameObject.activeInHierarchy) a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
                if (a != null && b != null && b.gameObject.activeInHierarchy) b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
            }
        }

        static bool Overlap(Vol a, Vol b)
        {
            if (a.r >= 0 && b.r >= 0) return (a.c - b.c).sqrMagnitude <= (a.r + b.r) * (a.r + b.r);
            if (a.r >= 0) return SphereBox(a.c, a.r, b.c, b.q, b.h);
            if (b.r >= 0) return SphereBox(b.c, b.r, a.c, a.q, a.h);
            return BoxBox(a.c, a.q, a.h, b.c, b.q, b.h);
        }

        static bool SphereBox(Vector3 s, float r, Vector3 c, Quaternion q, Vector3 h)
        {
            Vector3 p = Quaternion.Inverse(q) * (s - c);
            Vector3 d = p - new Vector3(Mathf.Clamp(p.x, -h.x, h.x), Mathf.Clamp(p.y, -h.y, h.y), Mathf.Clamp(p.z, -h.z, h.z));
            return d.sqrMagnitude <= r * r;
        }

        // Separating-axis test of two oriented boxes (15 axes).
        static bool BoxBox(Vector3 ca, Quaternion qa, Vector3 ha, Vector3 cb, Quaternion qb, Vector3 hb)
        {
            Vector3[] A = { qa * Vector3.right, qa * Vector3.up, qa * Vector3.forward };
            Vector3[] B = { qb * Vector3.right, qb * Vector3.up, qb * Vector3.forward };
            var axes = new List<Vector3>(A);
            axes.AddRange(B);
            foreach (Vector3 u in A)
                foreach (Vector3 v in B)
                {
                    Vector3 x = Vector3.Cross(u, v);
                    if (x.sqrMagnitude > 1e-6f) axes.Add(x.normalized);
                }
            Vector3 t = cb - ca;
            foreach (Vector3 l in axes)
            {
                float pa = 0, pb = 0;
                for (int i = 0; i < 3; i++) { pa += ha[i] * Math.Abs(Vector3.Dot(A[i], l)); pb += hb[i] * Math.Abs(Vector3.Dot(B[i], l)); }
                if (Math.Abs(Vector3.Dot(t, l)) > pa + pb + 1e-5f) return false;
            }
            return true;
        }
    }
}

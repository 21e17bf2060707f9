// Stand-in for Unity's UnityEngine.Rect and Bounds (engine not available here): 2D rectangles and axis-aligned boxes.
using System;

namespace UnityEngine
{
    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Vector2 size => new Vector2(width, height);
        /// <summary>
        /// Negative height swaps these; in Unity yMin is y and yMax is y + height.
        /// </summary>
        public float yMin => Math.Min(y, y + height);
        public float yMax => Math.Max(y, y + height);
    }

    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size => extents * 2;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool Intersects(Bounds o) => min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y && min.z <= o.max.z && max.z >= o.min.z;
        // The axis-aligned box around a box of half-size h rotated by q about c.
        internal static Bounds OBB(Vector3 c, Quaternion q, Vector3 h)
        {
            Vector3 a = q * new Vector3(Math.Abs(h.x), 0, 0), b = q * new Vector3(0, Math.Abs(h.y), 0), d = q * new Vector3(0, 0, Math.Abs(h.z));
            return new Bounds(c, 2 * new Vector3(Math.Abs(a.x) + Math.Abs(b.x) + Math.Abs(d.x), Math.Abs(a.y) + Math.Abs(b.y) + Math.Abs(d.y), Math.Abs(a.z) + Math.Abs(b.z) + Math.Abs(d.z)));
        }
    }
}

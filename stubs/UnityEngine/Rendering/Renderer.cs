// Stand-in for Unity's UnityEngine.Renderer family (engine not available here): holds materials, colours and widths; bounds from the transform for a unit mesh; draws nothing.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] mats = new Material[1];

        public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set => mats = new[] { value }; }
        // As in Unity, reading material(s) gives this renderer its own copies once.
        public Material material { get { Own(); return mats[0]; } set => sharedMaterial = value; }
        public Material[] materials { get { Own(); return (Material[])mats.Clone(); } set => mats = (Material[])value.Clone(); }
        void Own()
        {
            if (mats.Length == 0) mats = new Material[1];
            mats = Array.ConvertAll(mats, m => m != null && m.owner == this ? m : new Material(m) { owner = this });
        }

        public Bounds bounds => Bounds.OBB(transform.position, transform.rotation, transform.lossyScale * 0.5f);
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public float widthMultiplier = 1f;
        public Color startColor = Color.white, endColor = Color.white;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
    }
}

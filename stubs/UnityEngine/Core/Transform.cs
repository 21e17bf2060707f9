// Stand-in for Unity's UnityEngine.Transform and RectTransform (engine not available here): hierarchy, sibling order, local/world math as Unity.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;
        Transform parentRaw;
        readonly List<Transform> children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }
        public Vector3 localEulerAngles { get { return Normalize(localRot.eulerAngles); } set { localRot = Quaternion.Euler(value); } }
        public Vector3 position
        {
            get { return parentRaw != null ? parentRaw.TransformPoint(localPos) : localPos; }
            set { localPos = parentRaw != null ? parentRaw.InverseTransformPoint(value) : value; }
        }
        public Quaternion rotation
        {
            get { return parentRaw != null ? parentRaw.rotation * localRot : localRot; }
            set { localRot = parentRaw != null ? Quaternion.Inverse(parentRaw.rotation) * value : value; }
        }
        public Vector3 eulerAngles { get { return Normalize(rotation.eulerAngles); } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return parentRaw != null ? Vector3.Scale(parentRaw.lossyScale, localScl) : localScl; } }

        static float Norm(float a) { a %= 360f; if (a < 0) a += 360f; return a >= 360f ? 0f : a; }
        static Vector3 Normalize(Vector3 e) { return new Vector3(Norm(e.x), Norm(e.y), Norm(e.z)); }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = localPos + localRot * Vector3.Scale(localScl, p);
            return parentRaw != null ? parentRaw.TransformPoint(q) : q;
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = Quaternion.Inverse(localRot) * ((parentRaw != null ? parentRaw.InverseTransformPoint(p) : p) - localPos);
            return new Vector3(Div(q.x, localScl.x), Div(q.y, localScl.y), Div(q.z, localScl.z));
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public void Translate(Vector3 translation) { position = position + TransformDirection(translation); }

        public Transform parent { get { return parentRaw; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.parentRaw != null) t = t.parentRaw; return t; } }
        public int childCount { get { lock (EngineHost.sync) return children.Count; } }
        public Transform GetChild(int index) { lock (EngineHost.sync) return children[index]; }
        public IEnumerator GetEnumerator() { lock (EngineHost.sync) return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentRaw) return;
            for (Transform a = p; a != null; a = a.parentRaw) if (a == this) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = go.activeInHierarchy, wasLive = go.isLive;
            EngineHost.SceneData scene = root.go.sceneData;
            lock (EngineHost.sync)
            {
                parentRaw?.children.Remove(this);
                parentRaw = p;
                p?.children.Add(this);
            }
            if (p == null) go.sceneData = scene;
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (wasActive != go.activeInHierarchy || wasLive != go.isLive) EngineHost.Refresh(go);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        /// <summary>
        /// In this stub a root transform reports index 0 and SetSiblingIndex does nothing on it.
        /// Unity orders root objects among the scene's roots.
        /// </summary>
        public int GetSiblingIndex() { lock (EngineHost.sync) return parentRaw != null ? parentRaw.children.IndexOf(this) : 0; }
        public void SetSiblingIndex(int index)
        {
            if (parentRaw == null) return;
            lock (EngineHost.sync)
            {
                List<Transform> list = parentRaw.children;
                list.Remove(this);
                list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
            }
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        internal void Detach()
        {
            lock (EngineHost.sync) parentRaw?.children.Remove(this);
        }

        internal void CopyTo(Transform t)
        {
            t.localPos = localPos;
            t.localRot = localRot;
            t.localScl = localScl;
            if (this is RectTransform a && t is RectTransform b) a.CopyRect(b);
        }

        internal void ReplaceWith(Transform t)
        {
            CopyTo(t);
            t.go = go;
            lock (EngineHost.sync)
            {
                t.parentRaw = parentRaw;
                if (parentRaw != null) parentRaw.children[parentRaw.children.IndexOf(this)] = t;
                t.children.AddRange(children);
                foreach (Transform c in children) c.parentRaw = t;
                children.Clear();
            }
            go.ReplaceTransform(t);
            destroyed = true;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Internal in this stub, whereas Unity's RectTransform.pivot is public.
        /// </summary>
        internal Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        Rect parentRect { get { return parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0); } }
        public Rect rect
        {
            get
            {
                Rect pr = parentRect;
                float w = pr.width * (anchorMax.x - anchorMin.x) + sizeDelta.x, h = pr.height * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }
        /// <summary>
        /// Internal in this stub, whereas Unity's RectTransform.anchoredPosition is public.
        /// </summary>
        internal Vector2 anchoredPosition
        {
            get
            {
                Rect pr = parentRect;
                Vector2 a = anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot);
                return new Vector2(localPosition.x - pr.x - pr.width * a.x, localPosition.y - pr.y - pr.height * a.y);
            }
            set
            {
                Vector2 d = value - anchoredPosition;
                localPosition = localPosition + new Vector3(d.x, d.y, 0);
            }
        }
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta = sizeDelta - d;
                anchoredPosition = anchoredPosition + Vector2.Scale(d, Vector2.one - pivot);
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta = sizeDelta + d;
                anchoredPosition = anchoredPosition + Vector2.Scale(d, pivot);
            }
        }

        internal void CopyRect(RectTransform t)
        {
            t.sizeDelta = sizeDelta;
            t.anchorMin = anchorMin;
            t.anchorMax = anchorMax;
            t.pivot = pivot;
        }
    }
}

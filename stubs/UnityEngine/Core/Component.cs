// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour (engine not available here): lifecycle flags, coroutines, messages.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, onEnabled, started;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go?.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        internal override string GetName() { return go != null ? go.name : base.GetName(); }
        internal override void SetName(string value) { if (go != null) go.name = value; else base.SetName(value); }
        internal virtual bool enabledForMessages { get { return true; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool enabledRaw = true;
        public bool enabled
        {
            get { return enabledRaw; }
            set { if (enabledRaw == value) return; enabledRaw = value; if (go != null) EngineHost.RefreshComponent(this); }
        }
        /// <summary>
        /// Internal in this stub, whereas Unity exposes isActiveAndEnabled as a public property of
        /// Behaviour.
        /// </summary>
        internal bool isActiveAndEnabled { get { return enabledRaw && go != null && go.activeInHierarchy; } }
        internal override bool enabledForMessages { get { return enabledRaw; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }
        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, r => r.handle == routine); }
        // Only coroutines started by name stop by name, as in Unity.
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            Coroutine c = Coroutines.Start(this, Messages.Call(this, methodName, value) as IEnumerator);
            if (c != null) c.routine.name = methodName;
            return c;
        }
        public void StopCoroutine(string methodName) { Coroutines.Stop(this, r => r.name == methodName); }
        public void StopAllCoroutines() { Coroutines.Stop(this, r => !r.isInvoke); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Coroutine c = Coroutines.Start(this, Repeat(methodName, time, repeatRate));
            if (c != null) c.routine.isInvoke = true;
        }

        IEnumerator Repeat(string methodName, float time, float repeatRate)
        {
            yield return new WaitForSeconds(time);
            while (true)
            {
                Messages.Call(this, methodName, null);
                yield return new WaitForSeconds(repeatRate);
            }
        }

        public static void print(object message) { Debug.Log(message); }
    }
}

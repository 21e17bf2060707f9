/*
 * Routes the Escape key, which is Android's back key in Unity, to the most recently added
 * listener. The listener list works as a stack, so the topmost open screen answers first. The
 * handler object is created on the first addListener and kept across scene loads. Being static,
 * the listeners outlive scenes too.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuaroNor
{
    // Polls the back key every frame and hands it to the latest registered listener
    public class BackPressHandler : MonoBehaviour
    {
        private static List<BackPressListener> listeners = new List<BackPressListener>();
        private static BackPressHandler instance;

        public static void addListener(BackPressListener listener)
        {
            // Removing first moves a re-added listener to the top instead of listing it twice.
            listeners.Remove(listener);
            listeners.Add(listener);
            if (instance == null)
            {
                instance = new GameObject("BackPressHandler").AddComponent<BackPressHandler>();
                DontDestroyOnLoad(instance.gameObject);
            }
        }

        public static void removeListener(BackPressListener listener)
        {
            listeners.Remove(listener);
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (listeners.Count > 0)
                {
                    listeners[listeners.Count - 1].onBackPress();
                }
            }
        }
    }
}

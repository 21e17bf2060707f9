using UnityEngine;

namespace Evvezo.Utils
{
    public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T singleton;

        public static bool IsInstanceValid()
        {
            return singleton != null;
        }

        void Reset()
        {
            // Reset runs when the component is added or reset in the Editor.
            gameObject.name = typeof(T).Name;
        }

        public static T Instance
        {
            get
            {
                // Outside play mode this returns null rather than searching or adding objects to
                // the edited scene; callers must handle null.
                if (!Application.isPlaying)
                {
                    return null;
                }
                // Instance required for the first time, we look for it
                if (singleton == null)
                {
                    singleton = (T)FindObjectOfType(typeof(T));

                    // Object not find, we create a temporary one
                    if (singleton == null)
                    {
                        GameObject obj = new GameObject();
                        obj.name = "[@" + typeof(T).Name + "]";
                        singleton = obj.AddComponent<T>();
                    }
                }
                return singleton;
            }
        }

        /// <summary>
        /// Same as Instance, sharing the same field.
        /// </summary>
        public static T instance
        {
            get
            {
                if (!Application.isPlaying)
                {
                    return null;
                }
                // Instance required for the first time, we look for it
                if (singleton == null)
                {
                    singleton = (T)FindObjectOfType(typeof(T));

                    // Object not find, we create a temporary one
                    if (singleton == null)
                    {
                        GameObject obj = new GameObject();
                        obj.name = "[@" + typeof(T).Name + "]";
                        singleton = obj.AddComponent<T>();
                    }
                }
                return singleton;
            }
        }
    }
}

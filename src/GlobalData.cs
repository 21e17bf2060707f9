/*
 * Keeps one persistent GameObject per name across scene loads. The first object with a given name
 * is kept and registered in a static cache, and any later object with that name destroys itself in
 * Awake.
 */
using System.Collections.Generic;
using UnityEngine;
public class GlobalData : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);

        if (cache.ContainsKey(this.name))
        {
            DestroyImmediate(this.gameObject);
        }
        else
        {
            cache[this.name] = this.gameObject;
        }
    }
    void Start()
    {

    }
    private static Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();
}

/*
 * Keeps a single persistent GameObject per object name: the first one to wake survives scene
 * loads, and later copies with that name destroy themselves at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalData : MonoBehaviour
{
    private static Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);

        if (cache.ContainsKey(name))
        {
            Debug.Log("Object [" + name + "] exists. Destroy new one");
            DestroyImmediate(gameObject);
            return;
        }

        cache[name] = gameObject;
    }
}

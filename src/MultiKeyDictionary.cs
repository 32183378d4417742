/*
 * Stores values under two keys by nesting one inner dictionary per first key; reading the indexer
 * creates an empty inner dictionary for a missing key.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    public new Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            Dictionary<T2, T3> tdic;
            if (!this.ContainsKey(key))
                this.Add(key, new Dictionary<T2, T3>());

            TryGetValue(key, out tdic);
            return tdic;
        }
    }
    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2, T3> temp;
        TryGetValue(key1, out temp);
        // Returns false when key1 is absent.
        return temp == null ? false : temp.ContainsKey(key2);
    }
}

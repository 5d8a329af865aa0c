/*
 * Two-level dictionary keyed first by T1 and then by T2. Reading an outer key through the indexer
 * adds an empty inner dictionary when that key is absent. The two-key ContainsKey checks both
 * levels without adding anything.
 */
using System.Collections.Generic;


public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    public MultiKeyDictionary()
    {
    }
    public Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if (!base.ContainsKey(key))
            {
                base.Add(key, new Dictionary<T2, T3>());
            }
            Dictionary<T2, T3> result;
            base.TryGetValue(key, out result);
            return result;
        }
    }
    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2, T3> dictionary;
        base.TryGetValue(key1, out dictionary);
        return dictionary != null && dictionary.ContainsKey(key2);
    }
}

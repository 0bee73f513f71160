/*
 * A dictionary of dictionaries addressed as this[key1][key2]; its indexer creates the inner
 * dictionary on first access, and it adds a two-key ContainsKey that never adds entries.
 */
using System.Collections.Generic;

public class MultiKeyDictionary<T1, T2, T3>
    : Dictionary<T1, Dictionary<T2, T3>>
{
    // Allow the user to use this[key1][key2] in the object.
    public new Dictionary<T2, T3> this[T1 key]
    {
        // Reading any key1, even just to look, adds an empty inner dictionary and raises Count.
        get
        {
            // Add a Dictionary for this key value if it doesn't exist.
            if (!ContainsKey(key))
                Add(key, new Dictionary<T2, T3>());

            // Return the sub-Dictionary.
            Dictionary<T2, T3> dict;
            // Suppress compiler warning due to new keyword.
            #pragma warning disable 0109
            TryGetValue(key, out dict);
            #pragma warning restore 0109
            return dict;
        }
    }

    // Return true if the outer dictionary
    // has the key combination.
    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2, T3> dict;
        // Suppress compiler warning due to new keyword.
        #pragma warning disable 0109
        TryGetValue(key1, out dict);
        #pragma warning restore 0109
        // TryGetValue leaves dict null when key1 is absent.
        if (dict == null) return false;

        return dict.ContainsKey(key2);
    }
}

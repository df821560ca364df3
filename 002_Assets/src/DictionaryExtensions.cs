using System;
using System.Collections.Generic;

public static class DictionaryExtensions {
    /// <summary>
    /// This never inserts. A missing key yields defaultValue, which is default(V) unless one is
    /// given.
    /// </summary>
    public static V GetOrDefault<K, V>(this IDictionary<K, V> self, K key, V defaultValue = default(V)) {
        V result;
        if (!self.TryGetValue(key, out result)) {
            result = defaultValue;
        }
        
        return result;
    }

    /// <summary>
    /// Returns the value fetched from the dictionary.  Or if it doesn't exist, inserts the provided default value and returns it.
    /// </summary>
    public static V GetOrInsert<K, V>(this IDictionary<K, V> self, K key, V defaultValue) {
        V result;
        if (!self.TryGetValue(key, out result)) {
            // Add is reached only after the lookup failed, so it cannot hit a duplicate key.
            self.Add(key, result = defaultValue);
        }
        
        return result;
    }

    /// <summary>
    /// Returns the value fetched from the dictionary.  Or if it doesn't exist, inserts a lazily-computed function evaluation and returns it.
    /// </summary>
    public static V GetOrInsertLazy<K, V>(this IDictionary<K, V> self, K key, Func<V> defaultValue) {
        V result;
        if (!self.TryGetValue(key, out result)) {
            // The factory runs only on a missing key, so costly values are not built when the key
            // is already present.
            self.Add(key, result = defaultValue());
        }
        
        return result;
    }

    /// <summary>
    /// Returns the value fetched from the dictionary.  Or if it doesn't exist, adds a new entry and returns it.
    /// </summary>
    public static V GetOrCreate<K, V>(this IDictionary<K, V> self, K key) where V:new() {
        V result;
        if (!self.TryGetValue(key, out result)) {
            // Each missing key gets its own new instance, built with the public parameterless
            // constructor that V must have.
            self.Add(key, result = new V());
        }
        
        return result;
    }

	private static K ExtractKey<K, V>(KeyValuePair<K, V> pair) {
		return pair.Key;
	}
}

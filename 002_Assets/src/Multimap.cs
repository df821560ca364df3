/*
 * Maps each key to a set of distinct values, backed by a dictionary of hash sets that use the
 * optional key and value comparers. A set is created on a key's first add and dropped when its
 * last value is removed, so a present key has at least one value. Lookups return array copies, so
 * callers may change the map while iterating over one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Represents a mapping of a key to multiple, unique values.
/// This class will drop duplicate values as they are added.
/// This class is not threadsafe.
/// </summary>
public class Multimap<K, V> : IEnumerable<KeyValuePair<K, V[]>>
{
	private readonly Dictionary<K, HashSet<V>> inner;

	private readonly IEqualityComparer<V> valueEqualityComparer;

	public Multimap()
	 : this(null, null) {}

	public Multimap(IEqualityComparer<K> keyEqualityComparer, IEqualityComparer<V> valueEqualityComparer) {
		inner = new Dictionary<K, HashSet<V>>(keyEqualityComparer);
		this.valueEqualityComparer = valueEqualityComparer;
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}

	public bool Add(K key, V value) {
		HashSet<V> values;
		if (!inner.TryGetValue(key, out values)) {
			inner[key] = values = new HashSet<V>(valueEqualityComparer);
		}

		// Returns false when the value is already in the key's set, leaving the map unchanged.
		return values.Add(value);
	}

	public bool Remove(K key, V value) {
		HashSet<V> values;
		if (inner.TryGetValue(key, out values) && values.Remove(value)) {
			// Dropping the emptied set keeps ContainsKey and Keys in step with the keys that still
			// have values.
			if (values.Count == 0) {
				inner.Remove(key);
			}

			return true;
		}

		return false;
	}

	public bool RemoveAll(K key) {
		return inner.Remove(key);
	}

	public void Clear() {
		inner.Clear();
	}

	/// <summary>
	/// Missing keys share this one empty array instead of allocating a new one.
	/// </summary>
	private static readonly V[] empty = new V[0];
	public V[] this[K key] {
		get {
			HashSet<V> values;
			if (inner.TryGetValue(key, out values)) {
				return values.ToArray();
			} else {
				return empty;
			}
		}
	}

	public ICollection<K> Keys {
		get {
			return inner.Keys;
		}
	}

	public bool ContainsKey(K key) {
		return inner.ContainsKey(key);
	}
	
	public bool Contains(K key, V value) {
		HashSet<V> values;
		return inner.TryGetValue(key, out values) && values.Contains(value);
	}

	public int CountForKey(K key) {
		HashSet<V> values;
		return inner.TryGetValue(key, out values) ? values.Count : 0;
	}

	public IEnumerator<KeyValuePair<K, V[]>> GetEnumerator() {
		return new Enumerator(inner.GetEnumerator());
	}

	/// <summary>
	/// Wraps the dictionary's live enumerator, so changing the map during enumeration fails as the
	/// dictionary's own enumerator does. Each Current copies the key's set into a new array.
	/// </summary>
	private class Enumerator : IEnumerator<KeyValuePair<K, V[]>>
	{
		private Dictionary<K, HashSet<V>>.Enumerator inner;

		internal Enumerator(Dictionary<K, HashSet<V>>.Enumerator inner) {
			this.inner = inner;
		}

		KeyValuePair<K, V[]> IEnumerator<KeyValuePair<K, V[]>>.Current {
			get {
				var current = inner.Current;
				return new KeyValuePair<K, V[]>(current.Key, current.Value.ToArray());
			}
		}

		object IEnumerator.Current {
			get {
				return ((IEnumerator<KeyValuePair<K, V[]>>)this).Current;
			}
		}

		bool IEnumerator.MoveNext() {
			return inner.MoveNext();
		}

		void IEnumerator.Reset() {
			((IEnumerator)inner).Reset();
		}

		void IDisposable.Dispose() {
			inner.Dispose();
		}
	}
}

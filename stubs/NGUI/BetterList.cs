// Stand-in for the NGUI toolkit: BetterList, the toolkit's list with a public size (UIToggle.list,
// UIDrawCall.activeList).
using System.Collections;
using System.Collections.Generic;

public class BetterList<T> : IEnumerable<T>
{
    private readonly List<T> mItems = new List<T>();

    /// <summary>
    /// A read-only count here; NGUI's BetterList has a writable public size field.
    /// </summary>
    public int size { get { return mItems.Count; } }

    public T this[int i]
    {
        get { return mItems[i]; }
        set { mItems[i] = value; }
    }

    internal void Add(T item) { mItems.Add(item); }
    internal bool Remove(T item) { return mItems.Remove(item); }
    internal bool Contains(T item) { return mItems.Contains(item); }
    internal void Clear() { mItems.Clear(); }
    public T[] ToArray() { return mItems.ToArray(); }

    public IEnumerator<T> GetEnumerator() { return mItems.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return mItems.GetEnumerator(); }
}

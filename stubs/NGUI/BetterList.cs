// Stand-in for the NGUI toolkit: BetterList, the toolkit's list with a public size (UIToggle.list,
// UIDrawCall.activeList).
using System.Collections;
using System.Collections.Generic;

public class BetterList<T> : IEnumerable<T>
{
    private readonly List<T> mItems = new List<T>();

    public int size { get { return mItems.Count; } }

    public T this[int i]
    {
        get { return mItems[i]; }
        set { mItems[i] = value; }
    }

    public void Add(T item) { mItems.Add(item); }
    public bool Remove(T item) { return mItems.Remove(item); }
    public bool Contains(T item) { return mItems.Contains(item); }
    public void Clear() { mItems.Clear(); }
    public T[] ToArray() { return mItems.ToArray(); }

    public IEnumerator<T> GetEnumerator() { return mItems.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return mItems.GetEnumerator(); }
}

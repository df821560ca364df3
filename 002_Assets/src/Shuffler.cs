using System;
using System.Collections.Generic;

/// <summary>
/// A shuffle bag: items go in with a weight (as a share of the bag's size), get() draws them in a
/// random order without repeats until the bag is empty, then starts over with all of them.
/// </summary>
public class Shuffler<T>
{
    private const int Size = 100;
    private readonly List<T> items = new List<T>();
    private int cursor = -1;
    private readonly Random random = new Random();

    /// <summary>Adds the item as the given share (0..1) of the bag, at least once.</summary>
    public void addMany(T item, float share)
    {
        int count = Math.Max(1, (int)Math.Round(share * Size));
        for (int i = 0; i < count; i++)
        {
            items.Add(item);
        }
        cursor = items.Count - 1;
    }

    public void clear()
    {
        items.Clear();
        cursor = -1;
    }

    public T get()
    {
        if (items.Count == 0)
        {
            return default(T);
        }
        if (cursor < 1)
        {
            cursor = items.Count - 1;
            return items[0];
        }
        int pick = random.Next(cursor + 1);
        T item = items[pick];
        items[pick] = items[cursor];
        items[cursor] = item;
        cursor--;
        return item;
    }
}

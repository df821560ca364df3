using System.Collections.Generic;
using System.Collections;


/// <summary>
/// Designates a class to hold a fixed number of elements.
/// </summary>
public class RingBuffer<T> : IEnumerable<T> {
    /// <summary>
    /// head is the slot the next Add writes, and the newest element sits just before it.
    /// </summary>
    private int capacity;
    private T[] data;
    private int head;

    public RingBuffer(int capacity) {
        this.capacity = capacity;
        // Capacity must be positive, because with zero slots Add divides by zero.
        data = new T[capacity];
        head = 0;
        Count = 0;
    }

    ////////////////////////////////////////////////
    // Interface things below

    System.Collections.IEnumerator IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }

    public int Count {
        get; private set;
    }

    public int Capacity {
        get {
            return capacity;
        }
    }

    /// <summary>
    /// Adds a value to the data set. In the event that we have exceeded our capacity,
    /// the earliest added value will rotate out.
    /// </summary>
    /// <param name="val">The value.</param>
    public void Add(T val) {
        data[head] = val;
        head = (head + 1) % data.Length;
        // Count stops growing at capacity. After that, each Add overwrites the oldest element.
        Count = Count < data.Length ? Count + 1 : Count;
    }

    /// <summary>
    /// 0-index getter from the head, wrapping around the buffer.
    /// </summary>
    public T this[int i] {
        get {
            // Adding Length keeps the index non-negative. With capacity 4 and head 0, index 0
            // reads slot 3, the newest.
            int tail = (head + data.Length - 1);
            return data[(tail - i) % data.Length];
        }
    }

    public IEnumerator<T> GetEnumerator() {
        int tail = (head + data.Length - 1);
        // Always yields Capacity items, newest first. Slots not yet written yield default(T).
        for (int i = 0; i < data.Length; i ++) {
            yield return data[(tail - i) % data.Length];
        }
    }

    public void Clear() {
    	// Clearing the slots drops their references, so stored objects can be collected.
    	for (int i = 0; i < data.Length; i++) {
    		data[i] = default(T);
    	}
        head = 0;
        Count = 0;
    }
}

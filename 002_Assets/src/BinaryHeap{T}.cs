/*
 * Stores items in a List as an implicit binary tree, with the children of index i at 2i+1 and
 * 2i+2, where no child compares less than its parent under the stored comparison, so index 0 holds
 * the least item. Max heaps reuse the same code by swapping the comparison's arguments.
 */
using System;
using System.Collections.Generic;

public class BinaryHeap<T> {
	private readonly Comparison<T> comparison;
	private readonly List<T> list=new List<T>();

	private BinaryHeap(Comparison<T> comparison) {
		this.comparison = comparison;
	}

	public static BinaryHeap<T> NewMinHeap(Comparison<T> comparison) {
		return new BinaryHeap<T>(comparison);
	}

	public static BinaryHeap<T> NewMinHeap(IComparer<T> comparer) {
		return new BinaryHeap<T>(comparer.Compare);
	}

	public static BinaryHeap<T> NewMaxHeap(Comparison<T> comparison) {
		return new BinaryHeap<T>(delegate(T x, T y) { return comparison(y, x); });
	}

	public static BinaryHeap<T> NewMaxHeap(IComparer<T> comparer) {
		return new BinaryHeap<T>(delegate(T x, T y) { return comparer.Compare(y, x); });
	}

	/// <summary>
	/// Moves a hole up from the new last slot, shifting larger parents down, then drops the item
	/// into the hole; an equal parent stops the climb. Example: pos 5 checks parent (5-1)&gt;&gt;1
	/// = 2.
	/// </summary>
	public void Add(T item) {
		int pos = list.Count;
		list.Add(default(T));
		while (pos > 0) {
			int parent = (pos - 1) >> 1;
			if (comparison(item, list[parent]) < 0) {
				list[pos] = list[parent];
				pos = parent;
			} else {
				break;
			}
		}
		list[pos] = item;
	}

	public int Count {
		get {
			return list.Count;
		}
	}

	public T Peek {
		get {
			return list[0];
		}
	}

	/// <summary>
	/// Overwrites the root by sifting item down, each step moving into the smaller child, with ties
	/// going left.
	/// </summary>
	public void ReplaceFirst(T item) {
		int count = list.Count;
		int pos = 0;
		while (true) {
			int left = (pos << 1) + 1;
			if (left >= count) {
				break;
			}
			T leftItem = list[left];
			int candidate = left + 1;
			int child;
			if ((candidate < count) && (comparison(leftItem, list[candidate]) > 0)) {
				child = candidate;
			} else {
				child = left;
				candidate = left;
			}
			T childItem = list[candidate];
			if (comparison(childItem, item) < 0) {
				list[pos] = childItem;
				pos = child;
			} else {
				break;
			}
		}
		list[pos] = item;
	}

	/// <summary>
	/// Moves the last item to the root and sifts it down; taking from an empty heap throws at
	/// list[0].
	/// </summary>
	public T Take() {
		T first = list[0];
		int last = list.Count - 1;
		T lastItem = list[last];
		list.RemoveAt(last);
		if (last > 0) {
			ReplaceFirst(lastItem);
		}
		return first;
	}
}

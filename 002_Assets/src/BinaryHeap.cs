using System;
using System.Collections.Generic;

/// <summary>
/// Factory helpers. Every max heap is a min heap with its comparison arguments swapped.
/// </summary>
public static class BinaryHeap {
	/** Creates a new min heap where the items are ordered by their natural
	 * ordering as specified by IComparable.
	 * @return The new heap
	 */
	public static BinaryHeap<T> NewMinHeap<T>() where T : IComparable<T> {
		return BinaryHeap<T>.NewMinHeap(
			delegate(T a, T b) { return a.CompareTo(b); });
	}

	/** Creates a new min heap where the items are ordered by the comparison method given.
	 * @return The new heap
	 **/
	public static BinaryHeap<T> NewMinHeap<T>(Comparison<T> comparison) {
		return BinaryHeap<T>.NewMinHeap(comparison);
	}

	/** Creates a new min heap where the items are ordered by the comparer given.
	 * @return The new heap
	 **/
	public static BinaryHeap<T> NewMinHeap<T>(IComparer<T> comparer) {
		return BinaryHeap<T>.NewMinHeap(new Comparison<T>(comparer.Compare));
	}

	/** Creates a new max heap where the items are ordered by their natural
	 * ordering as specified by IComparable.
	 * @return The new heap
	 */
	public static BinaryHeap<T> NewMaxHeap<T>() where T : IComparable<T> {
		// Reversing CompareTo turns the min heap into a max heap. The root is always the item that
		// compares lowest under the stored comparison.
		return BinaryHeap<T>.NewMinHeap(
			delegate(T a, T b) { return b.CompareTo(a); });
	}

	/** Creates a new max heap where the items are ordered by the comparison method given.
	 * @return The new heap
	 **/
	public static BinaryHeap<T> NewMaxHeap<T>(Comparison<T> comparison) {
		// The caller's comparison is captured. Swapping the arguments inverts the order without
		// negating, so int.MinValue results cannot overflow.
		return BinaryHeap<T>.NewMinHeap(
			delegate(T x, T y) { return comparison(y, x); });
	}

	/** Creates a new max heap where the items are ordered by the comparer given.
	 * @return The new heap
	 **/
	public static BinaryHeap<T> NewMaxHeap<T>(IComparer<T> comparer) {
		return BinaryHeap<T>.NewMinHeap(
			delegate(T x, T y) { return comparer.Compare(y, x); });
	}
}

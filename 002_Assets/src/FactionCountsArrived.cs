/*
 * Adds each pushed FactionCounts to a running total and counts the pushes, so GetAverage can
 * divide the total by that count; Reset sets both back to zero.
 */
using System;

public struct FactionCountsArrived {
	private FactionCounts container;

	private int increments;

	public void Push(FactionCounts counts) {
		this.container.Add(counts);
		this.increments++;
	}

	public void Push(int[] counts) {
		this.Push(FactionCounts.GetNew(counts));
	}

	public FactionCounts GetTotal() {
		return this.container;
	}

	public FactionCounts GetAverage() {
		if (this.increments <= 0 || this.container.Equals(FactionCounts.zero)) {
			return FactionCounts.zero;
		}
		FactionCounts result = this.container;
		// Truncates toward zero: totals (7, 9) over two pushes give (3, 4).
		result.Multiply(1f / (float)this.increments);
		return result;
	}

	public void Reset() {
		this.container = FactionCounts.zero;
		this.increments = 0;
	}
}

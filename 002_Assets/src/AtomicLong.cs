/*
 * Wraps a long so that each read and each write goes through Interlocked and is atomic across
 * threads.
 */
using System.Threading;

public class AtomicLong {
	private long along;

	public AtomicLong() : this(0L) {
	}
	public AtomicLong(long initialValue) {
		Value = initialValue;
	}

	public long Value {
		get {
			return Interlocked.Read(ref along);
		}
		set {
			Interlocked.Exchange(ref along, value);
		}
	}
}

using System;
using System.Diagnostics;

/// <summary>
/// Work budget per frame, set as a fraction of the time measured between Yielded calls.
/// </summary>
public class TimeSlicer
{
	private float maxFractionOfFrame;
	private Stopwatch sw;
	private TimeSpan timeToRunThisTime;

	public TimeSlicer(float maxFractionOfFrame)
		{
			this.maxFractionOfFrame = maxFractionOfFrame;
			sw = Stopwatch.StartNew();
			timeToRunThisTime = TimeSpan.Zero;
		}

	/// <summary>
	/// The budget starts at zero, so this is true until the first Yielded.
	/// </summary>
	public bool ShouldYield { get { return sw.Elapsed >= timeToRunThisTime; } }

	public void Yielded()
		{
			// For example, 16 ms since the last yield with a fraction of 0.25 gives a 4 ms budget
			// next time.
			double totalMilliseconds = sw.Elapsed.TotalMilliseconds;
			timeToRunThisTime = TimeSpan.FromMilliseconds(
				totalMilliseconds * maxFractionOfFrame);
			sw.Reset();
			sw.Start();
		}

	/* This doesn't affect ShouldYield. You still need to call Yielded. */
	public void Pause()
		{ sw.Stop(); }

	/* Don't call this without a Pause first... */
	public void Resume()
		{ sw.Start(); }
}

using System;
using Logging;

/// <summary>
/// Milliseconds since the Unix epoch, always strictly increasing within the process. Under heavy
/// calls or a backward clock it runs ahead of real time.
/// </summary>
public static class UniqueMillisTimestamp
{
    private static object lockObj = new object();
    private static long lastTimestamp = UnixEpochExtensions.GetUnixEpochMillisUTC(DateTime.UtcNow);

	public static long Next
	{
		get
		{
			lock(lockObj)
			{
				long now = UnixEpochExtensions.GetUnixEpochMillisUTC(DateTime.UtcNow);
				if(now <= lastTimestamp)
						// If the clock just went backwards or the game is being stupidly busy
				{
					// Adds 1 instead of taking the clock value, so callers never see duplicates.
					lastTimestamp++;
				}
				else
				{
					lastTimestamp = now;
				}
				return lastTimestamp;
			}
		}
	}
}

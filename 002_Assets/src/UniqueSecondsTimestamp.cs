using System;

/// <summary>
/// Whole seconds, strictly increasing. More than one call per second pushes it ahead of the clock.
/// </summary>
public static class UniqueSecondsTimestamp
{
	private static object lockObj = new object();
	private static int lastResult = GetSeconds();

	private static int GetSeconds()
	{
		return (int)(UnixEpochExtensions.GetUnixEpochMillisUTC(DateTime.UtcNow) / 1000);
	}

	public static int Next
	{
		get
		{
			lock(lockObj)
			{
				int now = GetSeconds();
				if(now <= lastResult)
						// If the clock just went backwards or the game is being stupidly busy
				{
					// Adds 1 to keep values unique while the clock has not advanced.
					lastResult++;
				}
				else
				{
					lastResult = now;
				}
				return lastResult;
			}
		}
	}
}

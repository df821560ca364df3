/*
 * Takes a one-time snapshot of frame rate and uLink connection statistics when constructed,
 * summing per-connection values over all current connections. Each statistic is read through a
 * delegate that is cached in a static field the first time it is needed. A static running maximum
 * of stored messages is shared by every snapshot in the process.
 */
using System;

/// <summary>
/// A bunch of statistics about a uLink network connection
/// </summary>
class NetworkStats
{
	public int BufferedRPCs;
	public long MaxStored;
	static long MaxStoredGlobal;
	delegate long StatisticValue(uLink.NetworkPlayer player);
	delegate double StatisticValueDouble(uLink.NetworkPlayer player);
	static StatisticValue ping;
	static StatisticValueDouble sent;
	static StatisticValueDouble received;
	static StatisticValue resent;
	static StatisticValue unsent;
	static StatisticValue stored;
	static StatisticValue withheld;
	static StatisticValue duplicates;
	static StatisticValue sequences;

	/// <summary>
	/// Collects the current statistics
	/// </summary>
	public NetworkStats()
	{
		// Estimated from Unity's smoothed frame time, e.g. 0.02 s gives 50.
		FrameRate = (int)(1.0f / UnityEngine.Time.smoothDeltaTime);
		LastNetworkError = uLink.NetworkUtility.GetErrorString(uLink.Network.lastError);
		NetworkObjects = uLink.Network.networkViewCount;
		Connections = uLink.Network.connections.Length;
		// Ping is averaged only when there are connections, which avoids dividing by zero; with
		// none it is 0.
		Ping = uLink.Network.connections.Length > 0 ? (int)Average(uLink.Network.connections, ping ?? (ping = x => x.averagePing)) : 0;
		// Connections with null statistics contribute 0; byte rates are summed as doubles and then
		// rounded to an int.
		Sent = UnityEngine.Mathf.RoundToInt((float)SumDouble(uLink.Network.connections, sent ?? (sent = x => x.statistics != null ? x.statistics.bytesSentPerSecond : 0)));
		Received = UnityEngine.Mathf.RoundToInt((float)SumDouble(uLink.Network.connections, received ?? (received = x => x.statistics != null ? x.statistics.bytesReceivedPerSecond : 0)));
		Resent = Sum(uLink.Network.connections, resent ?? (resent = x => x.statistics != null ? x.statistics.messagesResent : 0));
		Unsent = Sum(uLink.Network.connections, unsent ?? (unsent = x => x.statistics != null ? x.statistics.messagesUnsent : 0));
		Stored = Sum(uLink.Network.connections, stored ?? (stored = x => x.statistics != null ? x.statistics.messagesStored : 0));
		Withheld = Sum(uLink.Network.connections, withheld ?? (withheld = x => x.statistics != null ? x.statistics.messagesWithheld : 0));
		DuplicatesRejected = Sum(uLink.Network.connections, duplicates ?? (duplicates = x => x.statistics != null ? x.statistics.messageDuplicatesRejected : 0));
		SequencesRejected = Sum(uLink.Network.connections, sequences ?? (sequences = x => x.statistics != null ? x.statistics.messageSequencesRejected : 0));
		// Updates the process-wide maximum first, so MaxStored is the largest Stored value seen by
		// any snapshot so far, including this one.
		MaxStored = MaxStoredGlobal = System.Math.Max(MaxStoredGlobal, Stored);
	}

	static double Average(uLink.NetworkPlayer[] players, StatisticValue value)
	{
		// E.g. pings of 40 and 61 give 101 / 2 = 50.5, which the caller truncates to 50.
		return (float)Sum(players, value) / (float)players.Length;
	}

	static long Sum(uLink.NetworkPlayer[] players, StatisticValue value)
	{
		long result = 0;
		for(int i = 0; i < players.Length; i++)
		{
			result += value(players[i]);
		}
		return result;
	}

	static double SumDouble(uLink.NetworkPlayer[] players, StatisticValueDouble value)
	{
		double result = 0;
		for(int i = 0; i < players.Length; i++)
		{
			result += value(players[i]);
		}
		return result;
	}

	[Units("FPS")]
	public int FrameRate;
	public string LastNetworkError;
	public int NetworkObjects;
	public int Connections;
	public int Ping;
	[Units("B/s")]
	public int Sent;
	[Units("B/s")]
	public int Received;
	public long Resent;
	public long Unsent;
	public long Stored;
	public long Withheld;
	public long DuplicatesRejected;
	public long SequencesRejected;
}

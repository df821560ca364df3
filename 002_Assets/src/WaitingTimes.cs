/*
 * Stores average waiting times per game mode and team in parallel arrays. gameModeHashes lists the
 * modes, and waitingTimes holds two entries per mode, laid out mode by mode. Lookups go by hash,
 * and unknown hashes fall back to AVG_WAITTIME_MIN. A new instance has room for one mode.
 */
using System;
using System.Text;
public class WaitingTimes
{
	private static readonly int NUM_TEAMS = 2;

	public static readonly int AVG_WAITTIME_MIN = 20;

	public int[] gameModeHashes;

	public int[] waitingTimes;

	public WaitingTimes()
	{
		this.Resize(1);
	}

	public int GetWaitingTimeIndex(int gameModeIndex, int team)
	{
		// Example: mode slot 2, team 1 gives 2 * 2 + 1 = 5.
		return gameModeIndex * WaitingTimes.NUM_TEAMS + team;
	}

	public int GetWaitingTime(int gameModeHash, int team)
	{
		for (int i = 0; i < this.gameModeHashes.Length; i++)
		{
			if (gameModeHash == this.gameModeHashes[i])
			{
				// The first matching hash wins, so a duplicate hash hides later entries.
				return this.waitingTimes[this.GetWaitingTimeIndex(i, team)];
			}
		}
		return WaitingTimes.AVG_WAITTIME_MIN;
	}

	public void Init()
	{
		for (int i = 0; i < this.gameModeHashes.Length; i++)
		{
			this.gameModeHashes[i] = 0;
		}
		for (int j = 0; j < this.waitingTimes.Length; j++)
		{
			this.waitingTimes[j] = WaitingTimes.AVG_WAITTIME_MIN;
		}
	}

	public void CopyFrom(WaitingTimes other)
	{
		if (this.gameModeHashes.Length != other.gameModeHashes.Length || this.waitingTimes.Length != other.waitingTimes.Length)
		{
			// Resizing to the other's mode count makes both array lengths match before copying.
			this.Resize(other.gameModeHashes.Length);
		}
		Array.Copy(other.gameModeHashes, this.gameModeHashes, this.gameModeHashes.Length);
		Array.Copy(other.waitingTimes, this.waitingTimes, this.waitingTimes.Length);
	}

	public void Resize(int size)
	{
		// Both arrays are replaced with zeroed ones, discarding old values; Init then refills them
		// with zero hashes and average times.
		this.gameModeHashes = new int[size];
		this.waitingTimes = new int[size * WaitingTimes.NUM_TEAMS];
	}

	public override string ToString()
	{
		StringBuilder stringBuilder = new StringBuilder("AvgWaiting ");
		for (int i = 0; i < this.gameModeHashes.Length; i++)
		{
			stringBuilder.Append(", " + this.gameModeHashes[i] + ": ");
			for (int j = 0; j < WaitingTimes.NUM_TEAMS; j++)
			{
				stringBuilder.Append("{" + this.waitingTimes[this.GetWaitingTimeIndex(i, j)] + "} ");
			}
		}
		return stringBuilder.ToString();
	}
}

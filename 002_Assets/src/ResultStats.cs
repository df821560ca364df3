/*
 * Holds win, loss and draw counts plus the longest and current win streaks, each carrying the
 * syncOwner and save flags.
 */
using System;
using PropertySystem;

[Serializable]
public class ResultStats
{
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_WinCount;
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_LossCount;
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_DrawCount;
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_LongestWinStreak;
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_CurrentWinStreak;
}

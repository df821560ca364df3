/*
 * Adds another result set into this one. Counts and current streaks are summed, while the longest
 * streak keeps the larger value, so streaks of 4 and 7 give 7.
 */
using System;

public static class ResultStatsExtensions
{
	public static void Aggregate(this ResultStats stats, ResultStats other)
	{
		stats.m_WinCount += other.m_WinCount;
		stats.m_DrawCount += other.m_DrawCount;
		stats.m_LossCount += other.m_LossCount;
		stats.m_LongestWinStreak = Math.Max(stats.m_LongestWinStreak, other.m_LongestWinStreak);
		stats.m_CurrentWinStreak += other.m_CurrentWinStreak;
	}
}

/// <summary>
/// Reads a session's totals, summing the per-bot relics, energon and bot XP over the session's bot
/// array.
/// </summary>
public static class SessionStatsExtensions
{
	public static WeaponProficiencyStats WeaponProficiency(this SessionStats stats)
	{
		return stats.m_WeaponProficiencyStats;
	}
	public static float Score(this SessionStats stats)
	{
		return stats.m_PointsScore;
	}
	/// <summary>
	/// Delegates to BotStatsExtensions.MostPlayed with the session's bot list.
	/// </summary>
	public static BotStats[] MostPlayedBot(this SessionStats stats)
	{
		return BotStatsExtensions.MostPlayed(stats.m_BotStats);
	}
	/// <summary>
	/// Loops over m_BotStats directly, so the bot array must be set before this or the other
	/// per-bot sums are called. For example, bots with 2 and 3 relics give 5.
	/// </summary>
	public static int RelicsEarned(this SessionStats stats)
	{
		int num = 0;
		for (int i = 0; i < stats.m_BotStats.Length; i++)
		{
			num += stats.m_BotStats[i].m_RelicsEarned;
		}
		return num;
	}
	public static float EnergonMined(this SessionStats stats)
	{
		float num = 0f;
		for (int i = 0; i < stats.m_BotStats.Length; i++)
		{
			num += stats.m_BotStats[i].m_EnergonCollected;
		}
		return num;
	}
	public static float CommanderXPAwarded(this SessionStats stats)
	{
		return stats.m_CommanderXPAwarded;
	}
	/// <summary>
	/// Sums XP over the bots only; commander XP is read separately from m_CommanderXPAwarded.
	/// </summary>
	public static float BotXPAwarded(this SessionStats stats)
	{
		float num = 0f;
		for (int i = 0; i < stats.m_BotStats.Length; i++)
		{
			num += stats.m_BotStats[i].m_XPAwarded;
		}
		return num;
	}
}

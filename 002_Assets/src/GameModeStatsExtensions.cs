/*
 * Merges game-mode entries into caller-owned accumulators and finds or appends mode entries by id.
 * The bot and dictionary overloads pass each bot entry down to BotStatsExtensions. GetGameMode
 * does a linear search and, when asked, grows the array by one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class GameModeStatsExtensions
{
	/// <summary>
	/// Only time played is merged, so the accumulator entry keeps zero points and empty results.
	/// </summary>
	public static void Aggregate(this GameModeStats stats, ref GameModeStats[] gameModes)
	{
		GameModeStats gameMode = GameModeStatsExtensions.GetGameMode(stats.m_Uid, ref gameModes, true);
		if (gameMode != null)
		{
			gameMode.m_TimePlayed += stats.m_TimePlayed;
		}
	}
	public static void Aggregate(this GameModeStats stats, ref BotStats[] bots)
	{
		if (stats.m_BotStats != null)
		{
			for (int i = 0; i < stats.m_BotStats.Length; i++)
			{
				BotStatsExtensions.Aggregate(stats.m_BotStats[i], ref bots);
			}
		}
	}
	public static void Aggregate(this GameModeStats stats, Dictionary<WeaponModuleKey, WeaponProficiencyStats> proficiencies)
	{
		if (stats.m_BotStats != null)
		{
			for (int i = 0; i < stats.m_BotStats.Length; i++)
			{
				BotStatsExtensions.Aggregate(stats.m_BotStats[i], proficiencies);
			}
		}
	}
	/// <summary>
	/// Returns the first entry with a matching id. With create true, a missing id appends a new
	/// entry: for example, length 3 grows to 4 with the new entry at index 3. Array.Resize
	/// allocates a new array, which is why the array is passed by ref.
	/// </summary>
	public static GameModeStats GetGameMode(WelreLia.GameModeRulesetId gameModeId, ref GameModeStats[] gameModes, bool create)
	{
		if (gameModes != null)
		{
			for (int i = 0; i < gameModes.Length; i++)
			{
				if (gameModes[i].m_Uid == gameModeId)
				{
					return gameModes[i];
				}
			}
		}
		if (create)
		{
			int num = (gameModes != null) ? gameModes.Length : 0;
			Array.Resize<GameModeStats>(ref gameModes, num + 1);
			gameModes[num] = new GameModeStats
			{
				m_Uid = gameModeId
			};
			return gameModes[num];
		}
		return null;
	}
	/// <summary>
	/// Returns a new array sorted by time played, largest first. LINQ orderby is stable, so equal
	/// times keep their input order; null input gives null.
	/// </summary>
	public static GameModeStats[] MostPlayed(GameModeStats[] gameModes)
	{
		if (gameModes != null)
		{
			return (from stats in gameModes
			orderby stats.m_TimePlayed descending
			select stats).ToArray<GameModeStats>();
		}
		return null;
	}
}

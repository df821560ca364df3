/*
 * Holds per-map operations that fan out over the map's game-mode entries. They filter map and mode
 * pairs with a predicate and forward aggregation into mode, bot or weapon-module accumulators.
 * They also find or append a map by id and order maps by time played.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class MapStatsExtensions
{
	public static GameModeStats[] MostPlayed(this MapStats stats)
	{
		return GameModeStatsExtensions.MostPlayed(stats.m_GameModeStats);
	}
	/// <summary>
	/// Tests each mode of this map with the predicate and returns the accepted pairs in array
	/// order. A map with no mode array returns EmptyArray's array, not null.
	/// </summary>
	public static KeyValuePair<MapStats, GameModeStats>[] Where(this MapStats stats, MapGameModeStatsPredicate predicate)
	{
		if (stats.m_GameModeStats != null)
		{
			List<KeyValuePair<MapStats, GameModeStats>> list = new List<KeyValuePair<MapStats, GameModeStats>>();
			for (int i = 0; i < stats.m_GameModeStats.Length; i++)
			{
				if (predicate(stats, stats.m_GameModeStats[i]))
				{
					list.Add(new KeyValuePair<MapStats, GameModeStats>(stats, stats.m_GameModeStats[i]));
				}
			}
			return list.ToArray();
		}
		return EmptyArray<KeyValuePair<MapStats, GameModeStats>>.Array;
	}
	/// <summary>
	/// Each Aggregate overload forwards every mode entry to the matching
	/// GameModeStatsExtensions.Aggregate. A null mode array leaves the accumulator untouched.
	/// </summary>
	public static void Aggregate(this MapStats stats, ref GameModeStats[] gameModes)
	{
		if (stats.m_GameModeStats != null)
		{
			for (int i = 0; i < stats.m_GameModeStats.Length; i++)
			{
				stats.m_GameModeStats[i].Aggregate(ref gameModes);
			}
		}
	}
	public static void Aggregate(this MapStats stats, ref BotStats[] bots)
	{
		if (stats.m_GameModeStats != null)
		{
			for (int i = 0; i < stats.m_GameModeStats.Length; i++)
			{
				stats.m_GameModeStats[i].Aggregate(ref bots);
			}
		}
	}
	public static void Aggregate(this MapStats stats, Dictionary<WeaponModuleKey, WeaponProficiencyStats> proficiencies)
	{
		if (stats.m_GameModeStats != null)
		{
			for (int i = 0; i < stats.m_GameModeStats.Length; i++)
			{
				stats.m_GameModeStats[i].Aggregate(proficiencies);
			}
		}
	}
	/// <summary>
	/// Follows the same find-or-append rule as GetGameMode: a linear search by id. With create
	/// false, the array is never changed and a miss returns null.
	/// </summary>
	public static MapStats GetMap(WelreLia.MapId mapId, ref MapStats[] maps, bool create)
	{
		if (maps != null)
		{
			for (int i = 0; i < maps.Length; i++)
			{
				if (maps[i].m_Uid == mapId)
				{
					return maps[i];
				}
			}
		}
		if (create)
		{
			int num = (maps != null) ? maps.Length : 0;
			Array.Resize<MapStats>(ref maps, num + 1);
			maps[num] = new MapStats
			{
				m_Uid = mapId
			};
			return maps[num];
		}
		return null;
	}
	/// <summary>
	/// Returns a new array with the longest time first; null input gives null output.
	/// </summary>
	public static MapStats[] MostPlayed(MapStats[] maps)
	{
		if (maps != null)
		{
			return (from stats in maps
			orderby stats.m_TimePlayed descending
			select stats).ToArray<MapStats>();
		}
		return null;
	}
}

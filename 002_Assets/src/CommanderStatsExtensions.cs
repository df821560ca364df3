/*
 * Answers queries over a commander's stored statistics tree, which nests map entries, then
 * game-mode entries, then bot, weapon and module entries. Queries for a single map, or a map and
 * mode, look entries up through GetMap and GetGameMode with creation turned off. Those lookups
 * never grow the arrays, and they return null or zero when an entry is absent. Queries across
 * every map either sum into a freshly created stats object or gather entries into a new collection
 * and sort it. Achievement queries read the stored per-achievement progress array and check it
 * against tier data fetched from GameItemDatabase.
 */
global using CommanderStatsUtils = CommanderStatsExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class CommanderStatsExtensions
{
	public static ResultStats Results(this CommanderStats stats)
	{
		return stats.m_ResultStats;
	}
	public static WeaponProficiencyStats WeaponProficiency(this CommanderStats stats)
	{
		return stats.m_WeaponProficiencyStats;
	}
	public static float Score(this CommanderStats stats)
	{
		return stats.m_PointsScore;
	}
	/// <summary>
	/// Looks the map up without creating it, so an unplayed map yields 0 rather than adding an
	/// empty entry to m_MapStats.
	/// </summary>
	public static float Score(this CommanderStats stats, WelreLia.MapId mapId)
	{
		MapStats mapStats = MapStatsExtensions.GetMap(mapId, ref stats.m_MapStats, false);
		return (mapStats != null) ? mapStats.m_PointsScore : 0f;
	}
	/// <summary>
	/// Both lookups pass create false, so a missing map, or a map that lacks the mode, gives 0 and
	/// leaves the arrays unchanged.
	/// </summary>
	public static float Score(this CommanderStats stats, WelreLia.MapId mapId, WelreLia.GameModeRulesetId gameModeId)
	{
		MapStats mapStats = MapStatsExtensions.GetMap(mapId, ref stats.m_MapStats, false);
		if (mapStats != null)
		{
			GameModeStats gameModeStats = GameModeStatsExtensions.GetGameMode(gameModeId, ref mapStats.m_GameModeStats, false);
			return (gameModeStats != null) ? gameModeStats.m_PointsScore : 0f;
		}
		return 0f;
	}
	/// <summary>
	/// Sums one mode's score over every map. For example, mode scores of 10 on map A and 5 on map B
	/// give 15, and maps that lack the mode add nothing.
	/// </summary>
	public static float Score(this CommanderStats stats, WelreLia.GameModeRulesetId gameModeId)
	{
		float num = 0f;
		if (stats.m_MapStats != null)
		{
			for (int i = 0; i < stats.m_MapStats.Length; i++)
			{
				GameModeStats gameMode = GameModeStatsExtensions.GetGameMode(gameModeId, ref stats.m_MapStats[i].m_GameModeStats, false);
				if (gameMode != null)
				{
					num += gameMode.m_PointsScore;
				}
			}
		}
		return num;
	}
	/// <summary>
	/// Concatenates, in map order, the map and mode pairs that each map's Where accepts. With no
	/// map array it returns EmptyArray's array rather than null.
	/// </summary>
	public static KeyValuePair<MapStats, GameModeStats>[] Where(this CommanderStats stats, MapGameModeStatsPredicate predicate)
	{
		if (stats.m_MapStats != null)
		{
			List<KeyValuePair<MapStats, GameModeStats>> list = new List<KeyValuePair<MapStats, GameModeStats>>();
			for (int i = 0; i < stats.m_MapStats.Length; i++)
			{
				list.AddRange(MapStatsExtensions.Where(stats.m_MapStats[i], predicate));
			}
			return list.ToArray();
		}
		return EmptyArray<KeyValuePair<MapStats, GameModeStats>>.Array;
	}
	/// <summary>
	/// Returns the stored ResultStats object itself, so changes made by the caller land in the
	/// saved stats. Returns null when the map has no entry.
	/// </summary>
	public static ResultStats Results(this CommanderStats stats, WelreLia.MapId mapId)
	{
		MapStats mapStats = MapStatsExtensions.GetMap(mapId, ref stats.m_MapStats, false);
		return (mapStats != null) ? mapStats.m_ResultStats : null;
	}
	/// <summary>
	/// Builds a new ResultStats and folds in this mode's results from each map. The result is never
	/// null and is all zero when the mode was never played.
	/// </summary>
	public static ResultStats Results(this CommanderStats stats, WelreLia.GameModeRulesetId gameModeId)
	{
		ResultStats resultStats = new ResultStats();
		if (stats.m_MapStats != null)
		{
			for (int i = 0; i < stats.m_MapStats.Length; i++)
			{
				GameModeStats gameMode = GameModeStatsExtensions.GetGameMode(gameModeId, ref stats.m_MapStats[i].m_GameModeStats, false);
				if (gameMode != null)
				{
					resultStats.Aggregate(gameMode.m_ResultStats);
				}
			}
		}
		return resultStats;
	}
	/// <summary>
	/// Returns the stored object, not a copy. Returns null if either the map or the mode on that
	/// map is missing.
	/// </summary>
	public static ResultStats Results(this CommanderStats stats, WelreLia.MapId mapId, WelreLia.GameModeRulesetId gameModeId)
	{
		MapStats mapStats = MapStatsExtensions.GetMap(mapId, ref stats.m_MapStats, false);
		if (mapStats != null)
		{
			GameModeStats gameModeStats = GameModeStatsExtensions.GetGameMode(gameModeId, ref mapStats.m_GameModeStats, false);
			return (gameModeStats != null) ? gameModeStats.m_ResultStats : null;
		}
		return null;
	}
	/// <summary>
	/// Returns the stored map-level object, or null for an unplayed map.
	/// </summary>
	public static WeaponProficiencyStats WeaponProficiency(this CommanderStats stats, WelreLia.MapId mapId)
	{
		MapStats mapStats = MapStatsExtensions.GetMap(mapId, ref stats.m_MapStats, false);
		return (mapStats != null) ? mapStats.m_WeaponProficiencyStats : null;
	}
	/// <summary>
	/// Builds a new object summing this mode's proficiency over all maps, so callers may change it
	/// freely without affecting stored stats.
	/// </summary>
	public static WeaponProficiencyStats WeaponProficiency(this CommanderStats stats, WelreLia.GameModeRulesetId gameModeId)
	{
		WeaponProficiencyStats weaponProficiencyStats = new WeaponProficiencyStats();
		if (stats.m_MapStats != null)
		{
			for (int i = 0; i < stats.m_MapStats.Length; i++)
			{
				GameModeStats gameMode = GameModeStatsExtensions.GetGameMode(gameModeId, ref stats.m_MapStats[i].m_GameModeStats, false);
				if (gameMode != null)
				{
					weaponProficiencyStats.Aggregate(gameMode.m_WeaponProficiencyStats);
				}
			}
		}
		return weaponProficiencyStats;
	}
	public static WeaponProficiencyStats WeaponProficiency(this CommanderStats stats, WelreLia.MapId mapId, WelreLia.GameModeRulesetId gameModeId)
	{
		MapStats mapStats = MapStatsExtensions.GetMap(mapId, ref stats.m_MapStats, false);
		if (mapStats != null)
		{
			GameModeStats gameModeStats = GameModeStatsExtensions.GetGameMode(gameModeId, ref mapStats.m_GameModeStats, false);
			return (gameModeStats != null) ? gameModeStats.m_WeaponProficiencyStats : null;
		}
		return null;
	}
	/// <summary>
	/// Walks every map, mode, bot entry whose id matches, weapon and module, and adds each module's
	/// proficiency into one new object. Null arrays at any level are skipped. A bot that appears
	/// under several maps or modes is counted once per appearance.
	/// </summary>
	public static WeaponProficiencyStats WeaponProficiency(this CommanderStats stats, WelreLia.Bot botId)
	{
		WeaponProficiencyStats weaponProficiencyStats = new WeaponProficiencyStats();
		if (stats.m_MapStats != null)
		{
			foreach (MapStats mapStats in stats.m_MapStats)
			{
				if (mapStats.m_GameModeStats != null)
				{
					foreach (GameModeStats gameModeStats in mapStats.m_GameModeStats)
					{
						if (gameModeStats.m_BotStats != null)
						{
							foreach (BotStats botStats in gameModeStats.m_BotStats)
							{
								if (botStats.m_Uid == botId && botStats.m_WeaponStats != null)
								{
									foreach (WeaponStats weaponStats in botStats.m_WeaponStats)
									{
										if (weaponStats.m_ModuleStats != null)
										{
											foreach (ModuleStats moduleStats in weaponStats.m_ModuleStats)
											{
												if (moduleStats.m_WeaponProficiencyStats != null)
												{
													weaponProficiencyStats.Aggregate(moduleStats.m_WeaponProficiencyStats);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		return weaponProficiencyStats;
	}
	/// <summary>
	/// Orders the map entries by time played, highest first. Returns null when no maps are stored.
	/// </summary>
	public static MapStats[] MostPlayedMap(this CommanderStats stats)
	{
		return MapStatsExtensions.MostPlayed(stats.m_MapStats);
	}
	/// <summary>
	/// Merges game-mode time across maps into a scratch array with one entry per mode id, then
	/// orders it by time. For example, mode X with 10 on map A and 5 on map B becomes one entry of
	/// 15. The merged entries are new objects holding only the id and the summed time.
	/// </summary>
	public static GameModeStats[] MostPlayedGameMode(this CommanderStats stats)
	{
		if (stats.m_MapStats != null)
		{
			// Starts null; the first GetGameMode call with create true allocates the array.
			GameModeStats[] gameModes = null;
			for (int i = 0; i < stats.m_MapStats.Length; i++)
			{
				MapStatsExtensions.Aggregate(stats.m_MapStats[i], ref gameModes);
			}
			return GameModeStatsExtensions.MostPlayed(gameModes);
		}
		return null;
	}
	/// <summary>
	/// Collects bot entries from every mode on every map into a scratch array through
	/// BotStatsExtensions.Aggregate, then hands the array to BotStatsExtensions.MostPlayed.
	/// </summary>
	public static BotStats[] MostPlayedBot(this CommanderStats stats)
	{
		if (stats.m_MapStats != null)
		{
			BotStats[] bots = null;
			for (int i = 0; i < stats.m_MapStats.Length; i++)
			{
				MapStatsExtensions.Aggregate(stats.m_MapStats[i], ref bots);
			}
			return BotStatsExtensions.MostPlayed(bots);
		}
		return null;
	}
	/// <summary>
	/// Sums proficiency per weapon and module pair across all maps, modes and bots. It keeps only
	/// pairs with positive damage and sorts them by damage, highest first. For example, damage of
	/// 30, 0 and 50 yields [50, 30].
	/// </summary>
	public static KeyValuePair<WeaponModuleKey, WeaponProficiencyStats>[] MostDamagingWeapon(this CommanderStats stats)
	{
		if (stats.m_MapStats != null)
		{
			Dictionary<WeaponModuleKey, WeaponProficiencyStats> dictionary = new Dictionary<WeaponModuleKey, WeaponProficiencyStats>();
			for (int i = 0; i < stats.m_MapStats.Length; i++)
			{
				MapStatsExtensions.Aggregate(stats.m_MapStats[i], dictionary);
			}
			KeyValuePair<WeaponModuleKey, WeaponProficiencyStats>[] array = dictionary.ToArray<KeyValuePair<WeaponModuleKey, WeaponProficiencyStats>>();
			array = array.Where((KeyValuePair<WeaponModuleKey, WeaponProficiencyStats> entry) => entry.Value.m_DamageScore > 0).ToArray<KeyValuePair<WeaponModuleKey, WeaponProficiencyStats>>();
			// Comparing right to left reverses the order into descending. Array.Sort is not
			// stable, so ties may come back in any order.
			Array.Sort<KeyValuePair<WeaponModuleKey, WeaponProficiencyStats>>(array, (KeyValuePair<WeaponModuleKey, WeaponProficiencyStats> left, KeyValuePair<WeaponModuleKey, WeaponProficiencyStats> right) => right.Value.m_DamageScore.CompareTo(left.Value.m_DamageScore));
			return array;
		}
		return null;
	}
	/// <summary>
	/// Same pipeline as MostDamagingWeapon, but it filters and sorts on healing score instead of
	/// damage.
	/// </summary>
	public static KeyValuePair<WeaponModuleKey, WeaponProficiencyStats>[] MostHealingWeapon(this CommanderStats stats)
	{
		if (stats.m_MapStats != null)
		{
			Dictionary<WeaponModuleKey, WeaponProficiencyStats> dictionary = new Dictionary<WeaponModuleKey, WeaponProficiencyStats>();
			for (int i = 0; i < stats.m_MapStats.Length; i++)
			{
				MapStatsExtensions.Aggregate(stats.m_MapStats[i], dictionary);
			}
			KeyValuePair<WeaponModuleKey, WeaponProficiencyStats>[] array = dictionary.ToArray<KeyValuePair<WeaponModuleKey, WeaponProficiencyStats>>();
			array = array.Where((KeyValuePair<WeaponModuleKey, WeaponProficiencyStats> entry) => entry.Value.m_HealingScore > 0).ToArray<KeyValuePair<WeaponModuleKey, WeaponProficiencyStats>>();
			Array.Sort<KeyValuePair<WeaponModuleKey, WeaponProficiencyStats>>(array, (KeyValuePair<WeaponModuleKey, WeaponProficiencyStats> left, KeyValuePair<WeaponModuleKey, WeaponProficiencyStats> right) => right.Value.m_HealingScore.CompareTo(left.Value.m_HealingScore));
			return array;
		}
		return null;
	}
	/// <summary>
	/// Finds the first non-null achievement entry whose id matches and returns a copy of its
	/// progress. Returns null if no entry exists.
	/// </summary>
	public static float[] GetAchievementProgress(this CommanderStats stats, WelreLia.Achievement achievementId)
	{
		WelreLia.Achievement id = achievementId;
		AchievementStats achievementStats = stats.m_Achievements.FirstOrDefault((AchievementStats ach) => ach != null && ach.m_Uid == (int)id);
		if (achievementStats == null)
		{
			return null;
		}
		// A missing or empty progress array is replaced on the stored entry itself with zeros,
		// sized to the first tier's target count. Later calls therefore find it already allocated.
		if (achievementStats.m_Progress == null || achievementStats.m_Progress.Length == 0)
		{
			AchievementData item = GameItemDatabase.GetItem<AchievementData>((int)id);
			if (item == null || item.m_Tiers == null || item.m_Tiers[0].m_ValueToReach == null)
			{
				return null;
			}
			achievementStats.m_Progress = new float[item.m_Tiers[0].m_ValueToReach.Length];
		}
		// Clone hands back a copy, so callers that edit the returned values do not change the
		// stored progress.
		float[] array = (float[])achievementStats.m_Progress.Clone();
		return array;
	}
	public static bool GetAchievementComplete(this CommanderStats stats, WelreLia.Achievement achievementId)
	{
		float[] achievementProgress = stats.GetAchievementProgress(achievementId);
		if (achievementProgress != null && achievementProgress.Length > 0)
		{
			AchievementData item = GameItemDatabase.GetItem<AchievementData>((int)achievementId);
			if (item == null || item.m_Tiers == null || item.m_Tiers[0].m_ValueToReach == null)
			{
				return false;
			}
			// The achievement counts as complete only when the tier count equals what
			// GetTierForValue reports for the progress.
			if (item.m_Tiers.Length == item.GetTierForValue(achievementProgress))
			{
				return true;
			}
		}
		return false;
	}
	public static float GetAchievementProgressFactor(this CommanderStats stats, WelreLia.Achievement achievementId)
	{
		float[] achievementProgress = stats.GetAchievementProgress(achievementId);
		if (achievementProgress != null && achievementProgress.Length > 0)
		{
			AchievementData item = GameItemDatabase.GetItem<AchievementData>((int)achievementId);
			if (item == null || item.m_Tiers == null || item.m_Tiers[0].m_ValueToReach == null)
			{
				return 0f;
			}
			// Sums all progress values and divides by the total target. For example, progress [2,
			// 3] against a total of 10 gives 0.5.
			float num = 0f;
			for (int i = 0; i < achievementProgress.Length; i++)
			{
				num += achievementProgress[i];
			}
			float totalValueToReach = item.GetTotalValueToReach();
			return 1f / totalValueToReach * num;
		}
		return 0f;
	}
	public static int RelicsEarned(this CommanderStats stats)
	{
		return stats.m_RelicsEarned;
	}
	public static float EnergonMined(this CommanderStats stats)
	{
		return stats.m_EnergonCollected;
	}
	public static bool FirstMatchBonusAwarded(this CommanderStats stats)
	{
		DateTime date;
		// True only when the stored last-match time parses and falls on today's local calendar
		// date. An unparsable or empty string gives false.
		return DateTime.TryParse(stats.m_lastMatchPlayedTime, out date) && date.Date == DateTime.Now.Date;
	}
	public static bool FirstWinBonusAwarded(this CommanderStats stats)
	{
		DateTime date;
		// Same rule as FirstMatchBonusAwarded, applied to the last-won time.
		return DateTime.TryParse(stats.m_lastMatchWonTime, out date) && date.Date == DateTime.Now.Date;
	}
}

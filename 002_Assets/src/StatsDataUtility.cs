/*
 * Reads and updates the per-faction StatsData arrays held by a StatsDataComponent.
 * SetStatsDataComponent must be called before any method that reads those arrays, since each of
 * them dereferences the component. Records are found by view ID or name with a linear scan,
 * appended by copying into an array one longer, and changed through helpers that skip null
 * records. The Faction overloads route to the Autobot or Decepticon variants, and
 * GetPlayerWithMost scans both arrays for every player tied on the largest positive value.
 */
using System;
using System.Collections.Generic;
using uLink;

public class StatsDataUtility
{
	/// <summary>
	/// One player's value for a stat, with their name and NetworkViewID.
	/// </summary>
	public class PlayerStatData
	{
		public int statValue;

		public string playerName;

		public NetworkViewID viewID;
	}

	/// <summary>
	/// Integer stats that IncrementStat can add one to and GetPlayerWithMost can rank; each value
	/// maps to one int field of StatsData.
	/// </summary>
	public enum IncrementableStats
	{
		Kills = 0,
		PlayerKills = 1,
		NPCKills = 2,
		Deaths = 3,
		Assists = 4,
		PlayerAssists = 5,
		NPCAssists = 6,
		KillsThisLife = 7,
		DebuffsRemoved = 8,
		DebuffsRemovedThisLife = 9,
		DebuffsAdded = 10,
		BuffsAdded = 11,
		ConsumablesUsed = 12,
		EquipmentUsed = 13,
		FlagsCaptured = 14,
		PointsCaptured = 15,
		PointsCapturedThisLife = 16,
		ObjectsConstructed = 17,
		ObjectsDestroyed = 18,
		Relics = 19
	}

	/// <summary>
	/// Float stats that GetPlayerWithMost can rank. PlayerDamage and PlayerHealing sum the shield
	/// and health fields. CaptureScoreInOneLife and DamageTakenInOneLife read the highest-per-life
	/// fields.
	/// </summary>
	public enum FloatingPointStats
	{
		PlayerDamage = 0,
		PlayerDamageToShields = 1,
		PlayerDamageToHealth = 2,
		PlayerDamageAsVehicle = 3,
		PlayerDamageToVehicles = 4,
		PlayerDamageWithSpecial = 5,
		PlayerHealing = 6,
		PlayerHealingToShields = 7,
		PlayerHealingToHealth = 8,
		Score = 9,
		NPCDamage = 10,
		CaptureScore = 11,
		CaptureScoreInOneLife = 12,
		TimeEnemiesImmobilised = 13,
		TimeEnemiesSlowed = 14,
		TimeEnemiesKnockedDown = 15,
		DistanceEnemiesKnockedBack = 16,
		TimeCloaked = 17,
		DamageTakenInOneLife = 18,
		Energon = 19
	}

	/// <summary>
	/// Shared store whose arrays the lookups read and the add methods replace; null until
	/// SetStatsDataComponent is called.
	/// </summary>
	private StatsDataComponent m_StatsData;

	public void SetStatsDataComponent(StatsDataComponent statsData)
	{
		m_StatsData = statsData;
	}

	/// <summary>
	/// Clears all players and awarded medals by assigning fresh empty arrays, so later lookups and
	/// counts see zero entries rather than null.
	/// </summary>
	public void Reset()
	{
		m_StatsData.m_AutobotStatsData = new StatsData[0];
		m_StatsData.m_DecepticonStatsData = new StatsData[0];
		m_StatsData.m_AutobotAwardedMedals = new StatsDataComponent.AwardedMedalData[0];
		m_StatsData.m_DecepticonAwardedMedals = new StatsDataComponent.AwardedMedalData[0];
	}

	/// <summary>
	/// Returns the first Autobot record with this view ID, or null when none matches.
	/// </summary>
	public StatsData GetAutobot(int viewID)
	{
		for (int i = 0; i < m_StatsData.m_AutobotStatsData.Length; i++)
		{
			if (m_StatsData.m_AutobotStatsData[i].m_ViewID == viewID)
			{
				return m_StatsData.m_AutobotStatsData[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The name match uses string ==, so it is case-sensitive and returns the first record with
	/// that exact name.
	/// </summary>
	public StatsData GetAutobot(string name)
	{
		for (int i = 0; i < m_StatsData.m_AutobotStatsData.Length; i++)
		{
			if (m_StatsData.m_AutobotStatsData[i].m_Name == name)
			{
				return m_StatsData.m_AutobotStatsData[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Stamps the join time with Time.time, then grows the array by one. A new array of count + 1
	/// receives the old entries and the new record last, and then replaces the field. With 3
	/// Autobots the result has length 4 and the new record at index 3. Duplicate view IDs are not
	/// checked, and GetAutobot(int) returns only the first record with a given ID.
	/// </summary>
	public void AddAutobot(StatsData statsData)
	{
		statsData.m_JoinedTime = UnityEngine.Time.time;
		int count = m_StatsData.m_AutobotStatsData.Length;
		StatsData[] newData = new StatsData[count + 1];
		for (int i = 0; i < count; i++)
		{
			newData[i] = m_StatsData.m_AutobotStatsData[i];
		}
		newData[count] = statsData;
		m_StatsData.m_AutobotStatsData = newData;
	}

	public int AutobotCount()
	{
		return m_StatsData.m_AutobotStatsData.Length;
	}

	/// <summary>
	/// Builds a new list of view IDs in array order on each call.
	/// </summary>
	public List<int> GetAutobotViewIDs()
	{
		List<int> viewIDs = new List<int>();
		for (int i = 0; i < m_StatsData.m_AutobotStatsData.Length; i++)
		{
			viewIDs.Add(m_StatsData.m_AutobotStatsData[i].m_ViewID);
		}
		return viewIDs;
	}

	/// <summary>
	/// Only the upper bound is checked: an index at or past the length gives null, while a negative
	/// index throws IndexOutOfRangeException.
	/// </summary>
	public StatsData GetAutobotData(int index)
	{
		if (index >= m_StatsData.m_AutobotStatsData.Length)
		{
			return null;
		}
		return m_StatsData.m_AutobotStatsData[index];
	}

	public StatsData GetDecepticon(int viewID)
	{
		for (int i = 0; i < m_StatsData.m_DecepticonStatsData.Length; i++)
		{
			if (m_StatsData.m_DecepticonStatsData[i].m_ViewID == viewID)
			{
				return m_StatsData.m_DecepticonStatsData[i];
			}
		}
		return null;
	}

	public StatsData GetDecepticon(string name)
	{
		for (int i = 0; i < m_StatsData.m_DecepticonStatsData.Length; i++)
		{
			if (m_StatsData.m_DecepticonStatsData[i].m_Name == name)
			{
				return m_StatsData.m_DecepticonStatsData[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Same append as AddAutobot, applied to the Decepticon array.
	/// </summary>
	public void AddDecepticon(StatsData statsData)
	{
		statsData.m_JoinedTime = UnityEngine.Time.time;
		int count = m_StatsData.m_DecepticonStatsData.Length;
		StatsData[] newData = new StatsData[count + 1];
		for (int i = 0; i < count; i++)
		{
			newData[i] = m_StatsData.m_DecepticonStatsData[i];
		}
		newData[count] = statsData;
		m_StatsData.m_DecepticonStatsData = newData;
	}

	public int DecepticonCount()
	{
		return m_StatsData.m_DecepticonStatsData.Length;
	}

	public List<int> GetDecepticonViewIDs()
	{
		List<int> viewIDs = new List<int>();
		for (int i = 0; i < m_StatsData.m_DecepticonStatsData.Length; i++)
		{
			viewIDs.Add(m_StatsData.m_DecepticonStatsData[i].m_ViewID);
		}
		return viewIDs;
	}

	public StatsData GetDecepticonData(int index)
	{
		if (index >= m_StatsData.m_DecepticonStatsData.Length)
		{
			return null;
		}
		return m_StatsData.m_DecepticonStatsData[index];
	}

	/// <summary>
	/// Any faction other than AUTOBOT or DECEPTICON yields null.
	/// </summary>
	public StatsData Get(int viewID, Faction faction)
	{
		switch (faction)
		{
		case Faction.AUTOBOT:
			return GetAutobot(viewID);
		case Faction.DECEPTICON:
			return GetDecepticon(viewID);
		default:
			return null;
		}
	}

	public StatsData Get(string name, Faction faction)
	{
		switch (faction)
		{
		case Faction.AUTOBOT:
			return GetAutobot(name);
		case Faction.DECEPTICON:
			return GetDecepticon(name);
		default:
			return null;
		}
	}

	/// <summary>
	/// Other faction values are ignored, so the record is not stored and its join time is not
	/// stamped.
	/// </summary>
	public void Add(StatsData statsData, Faction faction)
	{
		switch (faction)
		{
		case Faction.AUTOBOT:
			AddAutobot(statsData);
			break;
		case Faction.DECEPTICON:
			AddDecepticon(statsData);
			break;
		}
	}

	/// <summary>
	/// For any other faction, returns Autobot IDs followed by Decepticon IDs; for example, Autobots
	/// {5, 8} and Decepticons {12} give {5, 8, 12}.
	/// </summary>
	public List<int> GetViewIDs(Faction faction)
	{
		switch (faction)
		{
		case Faction.AUTOBOT:
			return GetAutobotViewIDs();
		case Faction.DECEPTICON:
			return GetDecepticonViewIDs();
		default:
		{
			List<int> autobotViewIDs = GetAutobotViewIDs();
			List<int> decepticonViewIDs = GetDecepticonViewIDs();
			for (int i = 0; i < decepticonViewIDs.Count; i++)
			{
				autobotViewIDs.Add(decepticonViewIDs[i]);
			}
			return autobotViewIDs;
		}
		}
	}

	/// <summary>
	/// Overwrites the join time of every record in both factions with one value.
	/// </summary>
	public void SetJoinedTime(float joinedTime)
	{
		for (int i = 0; i < m_StatsData.m_AutobotStatsData.Length; i++)
		{
			m_StatsData.m_AutobotStatsData[i].m_JoinedTime = joinedTime;
		}
		for (int j = 0; j < m_StatsData.m_DecepticonStatsData.Length; j++)
		{
			m_StatsData.m_DecepticonStatsData[j].m_JoinedTime = joinedTime;
		}
	}

	/// <summary>
	/// Adds to the per-life capture score and returns true only when that raises the per-life peak;
	/// a null record returns false with nothing changed. With a peak of 30 and a current score of
	/// 25, adding 10 makes both 35 and returns true; adding 3 instead gives 28 and returns false.
	/// </summary>
	public bool CaptureScoreInOneLife(StatsData statsData, float captureScore)
	{
		if (statsData == null)
		{
			return false;
		}
		statsData.m_CaptureScoreInOneLife += captureScore;
		if (statsData.m_HighestCaptureScoreInOneLife < statsData.m_CaptureScoreInOneLife)
		{
			statsData.m_HighestCaptureScoreInOneLife = statsData.m_CaptureScoreInOneLife;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Adds the damage to both the per-life and total counters, then reports whether the per-life
	/// value set a new peak. With a peak of 100 and 80 taken this life, 30 more makes it 110,
	/// raises the peak to 110 and returns true. The total rises by 30 either way.
	/// </summary>
	public bool DamageTakenThisLife(StatsData statsData, float damage)
	{
		if (statsData == null)
		{
			return false;
		}
		statsData.m_DamageTakenThisLife += damage;
		statsData.m_DamageTakenTotal += damage;
		if (statsData.m_HighestDamageTakenThisLife < statsData.m_DamageTakenThisLife)
		{
			statsData.m_HighestDamageTakenThisLife = statsData.m_DamageTakenThisLife;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only the running total grows; StatsData has no per-life healing counter to update.
	/// </summary>
	public void HealingTakenThisLife(StatsData statsData, float healing)
	{
		if (statsData == null)
		{
			return;
		}
		statsData.m_HealingTakenTotal += healing;
	}

	/// <summary>
	/// Adds one to the field named by stat. Null records are ignored, and a value outside the enum
	/// is logged as an error with nothing changed.
	/// </summary>
	public void IncrementStat(StatsData statsData, IncrementableStats stat)
	{
		if (statsData == null)
		{
			return;
		}
		switch (stat)
		{
		case IncrementableStats.Assists:
			statsData.m_Assists++;
			break;
		case IncrementableStats.PlayerAssists:
			statsData.m_PlayerAssists++;
			break;
		case IncrementableStats.NPCAssists:
			statsData.m_NPCAssists++;
			break;
		case IncrementableStats.BuffsAdded:
			statsData.m_BuffsAdded++;
			break;
		case IncrementableStats.ConsumablesUsed:
			statsData.m_ConsumablesUsed++;
			break;
		case IncrementableStats.Deaths:
			statsData.m_Deaths++;
			break;
		case IncrementableStats.DebuffsAdded:
			statsData.m_DebuffsAdded++;
			break;
		case IncrementableStats.DebuffsRemoved:
			statsData.m_DebuffsRemoved++;
			break;
		case IncrementableStats.DebuffsRemovedThisLife:
			statsData.m_DebuffsRemovedThisLife++;
			break;
		case IncrementableStats.EquipmentUsed:
			statsData.m_EquipmentUsed++;
			break;
		case IncrementableStats.FlagsCaptured:
			statsData.m_FlagsCaptured++;
			break;
		case IncrementableStats.Kills:
			statsData.m_Kills++;
			break;
		case IncrementableStats.PlayerKills:
			statsData.m_PlayerKills++;
			break;
		case IncrementableStats.NPCKills:
			statsData.m_NPCKills++;
			break;
		case IncrementableStats.KillsThisLife:
			statsData.m_KillsThisLife++;
			break;
		case IncrementableStats.PointsCaptured:
			statsData.m_PointsCaptured++;
			break;
		case IncrementableStats.PointsCapturedThisLife:
			statsData.m_PointsCapturedThisLife++;
			break;
		case IncrementableStats.ObjectsConstructed:
			statsData.m_ObjectsConstructed++;
			break;
		case IncrementableStats.ObjectsDestroyed:
			statsData.m_ObjectsDestroyed++;
			break;
		case IncrementableStats.Relics:
			statsData.m_Relics++;
			break;
		default:
			Logging.Logger.Error(GameLog.GAME_COMPONENTS, "StatsDataUtility IncrementStat stat is invalid: " + stat.ToString());
			break;
		}
	}

	/// <summary>
	/// Reads the field named by stat for ranking. A null record or an unknown stat gives 0, which
	/// GetPlayerWithMost skips.
	/// </summary>
	private int GetIncrementableStat(StatsData statsData, IncrementableStats stat)
	{
		if (statsData == null)
		{
			return 0;
		}
		switch (stat)
		{
		case IncrementableStats.Assists:
			return statsData.m_Assists;
		case IncrementableStats.PlayerAssists:
			return statsData.m_PlayerAssists;
		case IncrementableStats.NPCAssists:
			return statsData.m_NPCAssists;
		case IncrementableStats.BuffsAdded:
			return statsData.m_BuffsAdded;
		case IncrementableStats.ConsumablesUsed:
			return statsData.m_ConsumablesUsed;
		case IncrementableStats.Deaths:
			return statsData.m_Deaths;
		case IncrementableStats.DebuffsAdded:
			return statsData.m_DebuffsAdded;
		case IncrementableStats.DebuffsRemoved:
			return statsData.m_DebuffsRemoved;
		case IncrementableStats.DebuffsRemovedThisLife:
			return statsData.m_DebuffsRemovedThisLife;
		case IncrementableStats.EquipmentUsed:
			return statsData.m_EquipmentUsed;
		case IncrementableStats.FlagsCaptured:
			return statsData.m_FlagsCaptured;
		case IncrementableStats.Kills:
			return statsData.m_Kills;
		case IncrementableStats.PlayerKills:
			return statsData.m_PlayerKills;
		case IncrementableStats.NPCKills:
			return statsData.m_NPCKills;
		case IncrementableStats.KillsThisLife:
			return statsData.m_KillsThisLife;
		case IncrementableStats.PointsCaptured:
			return statsData.m_PointsCaptured;
		case IncrementableStats.PointsCapturedThisLife:
			return statsData.m_PointsCapturedThisLife;
		case IncrementableStats.ObjectsConstructed:
			return statsData.m_ObjectsConstructed;
		case IncrementableStats.ObjectsDestroyed:
			return statsData.m_ObjectsDestroyed;
		case IncrementableStats.Relics:
			return statsData.m_Relics;
		default:
			Logging.Logger.Error(GameLog.GAME_COMPONENTS, "StatsDataUtility GetIncrementableStat stat is invalid: " + stat.ToString());
			return 0;
		}
	}

	/// <summary>
	/// Float counterpart of GetIncrementableStat, with the same null and unknown-stat results. The
	/// shield and health sums are computed here, and the highest-per-life fields are chosen here
	/// for the one-life stats.
	/// </summary>
	private float GetFloatingPointStat(StatsData statsData, FloatingPointStats stat)
	{
		if (statsData == null)
		{
			return 0f;
		}
		switch (stat)
		{
		case FloatingPointStats.CaptureScore:
			return statsData.m_CaptureScore;
		case FloatingPointStats.CaptureScoreInOneLife:
			return statsData.m_HighestCaptureScoreInOneLife;
		case FloatingPointStats.PlayerDamage:
			return statsData.m_PlayerDamageToHealth + statsData.m_PlayerDamageToShields;
		case FloatingPointStats.PlayerDamageToShields:
			return statsData.m_PlayerDamageToShields;
		case FloatingPointStats.PlayerDamageToHealth:
			return statsData.m_PlayerDamageToHealth;
		case FloatingPointStats.PlayerDamageAsVehicle:
			return statsData.m_PlayerDamageAsVehicle;
		case FloatingPointStats.PlayerDamageToVehicles:
			return statsData.m_PlayerDamageToVehicles;
		case FloatingPointStats.PlayerDamageWithSpecial:
			return statsData.m_PlayerDamageWithSpecial;
		case FloatingPointStats.PlayerHealing:
			return statsData.m_PlayerHealingToHealth + statsData.m_PlayerHealingToShields;
		case FloatingPointStats.Score:
			return statsData.m_Score;
		case FloatingPointStats.NPCDamage:
			return statsData.m_NPCDamage;
		case FloatingPointStats.TimeEnemiesImmobilised:
			return statsData.m_TimeEnemiesImmobilised;
		case FloatingPointStats.TimeEnemiesSlowed:
			return statsData.m_TimeEnemiesSlowed;
		case FloatingPointStats.TimeEnemiesKnockedDown:
			return statsData.m_TimeEnemiesKnockedDown;
		case FloatingPointStats.DistanceEnemiesKnockedBack:
			return statsData.m_DistanceEnemiesKnockedBack;
		case FloatingPointStats.TimeCloaked:
			return statsData.m_TimeCloaked;
		case FloatingPointStats.DamageTakenInOneLife:
			return statsData.m_HighestDamageTakenThisLife;
		case FloatingPointStats.PlayerHealingToShields:
			return statsData.m_PlayerHealingToShields;
		case FloatingPointStats.PlayerHealingToHealth:
			return statsData.m_PlayerHealingToHealth;
		case FloatingPointStats.Energon:
			return statsData.m_Energon;
		default:
			Logging.Logger.Error(GameLog.GAME_COMPONENTS, "StatsDataUtility GetFloatingPointStat stat is invalid: " + stat.ToString());
			return 0f;
		}
	}

	/// <summary>
	/// Fills players with every record tied on the largest value above zero, Autobots first, then
	/// Decepticons. highest starts at 0 and values of zero or less are skipped, so the list ends
	/// empty when no one has a positive value. A larger value clears the list before adding and an
	/// equal one appends: values 3, 5, 5 leave the two players with 5. The caller's list is cleared
	/// first.
	/// </summary>
	public void GetPlayerWithMost(IncrementableStats stat, ref List<NetworkViewID> players)
	{
		players.Clear();
		int highest = 0;
		for (int i = 0; i < m_StatsData.m_AutobotStatsData.Length; i++)
		{
			int autobotValue = GetIncrementableStat(m_StatsData.m_AutobotStatsData[i], stat);
			if (autobotValue <= 0)
			{
				continue;
			}
			if (autobotValue > highest)
			{
				highest = autobotValue;
				players.Clear();
				players.Add(new NetworkViewID(m_StatsData.m_AutobotStatsData[i].m_ViewID));
			}
			else if (autobotValue == highest)
			{
				players.Add(new NetworkViewID(m_StatsData.m_AutobotStatsData[i].m_ViewID));
			}
		}
		for (int j = 0; j < m_StatsData.m_DecepticonStatsData.Length; j++)
		{
			int decepticonValue = GetIncrementableStat(m_StatsData.m_DecepticonStatsData[j], stat);
			if (decepticonValue <= 0)
			{
				continue;
			}
			if (decepticonValue > highest)
			{
				highest = decepticonValue;
				players.Clear();
				players.Add(new NetworkViewID(m_StatsData.m_DecepticonStatsData[j].m_ViewID));
			}
			else if (decepticonValue == highest)
			{
				players.Add(new NetworkViewID(m_StatsData.m_DecepticonStatsData[j].m_ViewID));
			}
		}
	}

	/// <summary>
	/// Same ranking over float stats, but players whose view ID is in excluded are skipped before
	/// their value is read. A null excluded list excludes no one. Ties need exact float equality,
	/// so 4.0 and 4.0000001 do not tie.
	/// </summary>
	public void GetPlayerWithMost(FloatingPointStats stat, ref List<NetworkViewID> players, List<NetworkViewID> excluded = null)
	{
		players.Clear();
		float highest = 0f;
		for (int i = 0; i < m_StatsData.m_AutobotStatsData.Length; i++)
		{
			// The int view ID is wrapped in a NetworkViewID so it can be checked against the
			// excluded list and returned.
			NetworkViewID autobotID = new NetworkViewID(m_StatsData.m_AutobotStatsData[i].m_ViewID);
			if (excluded != null && excluded.Contains(autobotID))
			{
				continue;
			}
			float autobotValue = GetFloatingPointStat(m_StatsData.m_AutobotStatsData[i], stat);
			if (autobotValue > 0f)
			{
				if (autobotValue > highest)
				{
					highest = autobotValue;
					players.Clear();
					players.Add(autobotID);
				}
				else if (autobotValue == highest)
				{
					players.Add(autobotID);
				}
			}
		}
		for (int j = 0; j < m_StatsData.m_DecepticonStatsData.Length; j++)
		{
			NetworkViewID decepticonID = new NetworkViewID(m_StatsData.m_DecepticonStatsData[j].m_ViewID);
			if (excluded != null && excluded.Contains(decepticonID))
			{
				continue;
			}
			float decepticonValue = GetFloatingPointStat(m_StatsData.m_DecepticonStatsData[j], stat);
			if (decepticonValue > 0f)
			{
				if (decepticonValue > highest)
				{
					highest = decepticonValue;
					players.Clear();
					players.Add(decepticonID);
				}
				else if (decepticonValue == highest)
				{
					players.Add(decepticonID);
				}
			}
		}
	}
}

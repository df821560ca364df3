/*
 * Per-player match statistics: identity (view ID and name), kill, death and assist counts,
 * per-life and running totals of damage, healing, score and capture, objective tallies, and
 * presence flags. Every field carries the same SyncProperty attribute with
 * PropertyFlags.syncOthers. StatsDataUtility keeps these records in per-faction arrays and looks
 * them up by m_ViewID or m_Name. It also updates the per-life fields together with their
 * highest-so-far counterparts.
 */
using System;
using PropertySystem;
using UnityEngine;

[Serializable]
public class StatsData
{
	/// <summary>
	/// StatsDataUtility compares this int to find the record and wraps it in a NetworkViewID when
	/// ranking players.
	/// </summary>
	[SyncProperty(PropertyFlags.syncOthers)]
	public int m_ViewID;

	/// <summary>
	/// Defaults to an empty string, not null; StatsDataUtility matches records by this name with
	/// ==.
	/// </summary>
	[SyncProperty(PropertyFlags.syncOthers)]
	public string m_Name = string.Empty;

	[SyncProperty(PropertyFlags.syncOthers)]
	public int m_Kills;

	[SyncProperty(PropertyFlags.syncOthers)]
	public int m_PlayerKills;

	[SyncProperty(PropertyFlags.syncOthers)]
	public int m_NPCKills;

	[SyncProperty(PropertyFlags.syncOthers)]
	public int m_Deaths;

	[SyncProperty(PropertyFlags.syncOthers)]
	public int m_Assists;

	[SyncProperty(PropertyFlags.syncOthers)]
	public int m_PlayerAssists;

	[SyncProperty(PropertyFlags.syncOthers)]
	public int m_NPCAssists;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_SkillScore;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_Score;

	[SyncProperty(PropertyFlags.syncOthers)]
	public int m_Ping;

	[SyncProperty(PropertyFlags.syncOthers)]
	public string m_CommanderLevel;

	/// <summary>
	/// Set to Time.time when StatsDataUtility adds the record, and overwritten for every record by
	/// SetJoinedTime.
	/// </summary>
	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_JoinedTime;

	/// <summary>
	/// Counts kills within the current life, next to the running m_Kills total.
	/// </summary>
	[SyncProperty(PropertyFlags.syncOthers)]
	public int m_KillsThisLife;

	/// <summary>
	/// DamageTakenThisLife adds to this together with m_DamageTakenTotal;
	/// m_HighestDamageTakenThisLife holds its peak.
	/// </summary>
	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_DamageTakenThisLife;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_HealingTakenTotal;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_DamageTakenTotal;

	/// <summary>
	/// Peak of m_DamageTakenThisLife, reported as the DamageTakenInOneLife stat.
	/// </summary>
	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_HighestDamageTakenThisLife;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_HealingDoneThisLife;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_DamageDoneThisLife;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_ScoreThisLife;

	[SyncProperty(PropertyFlags.syncOthers)]
	public int m_DebuffsRemovedThisLife;

	[SyncProperty(PropertyFlags.syncOthers)]
	public int m_PointsCapturedThisLife;

	/// <summary>
	/// Accumulated by CaptureScoreInOneLife; m_HighestCaptureScoreInOneLife keeps the largest value
	/// it has reached.
	/// </summary>
	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_CaptureScoreInOneLife;

	/// <summary>
	/// Reported as the CaptureScoreInOneLife stat when ranking players.
	/// </summary>
	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_HighestCaptureScoreInOneLife;

	/// <summary>
	/// Summed with m_PlayerDamageToHealth to give the PlayerDamage stat.
	/// </summary>
	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_PlayerDamageToShields;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_PlayerDamageToHealth;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_PlayerDamageWithPrimary;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_PlayerDamageWithSpecial;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_PlayerDamageToRobots;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_PlayerDamageToVehicles;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_PlayerDamageAsRobot;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_PlayerDamageAsVehicle;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_NPCDamage;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_ObjectDamage;

	/// <summary>
	/// Summed with m_PlayerHealingToHealth to give the PlayerHealing stat.
	/// </summary>
	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_PlayerHealingToShields;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_PlayerHealingToHealth;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_ObjectHealing;

	[SyncProperty(PropertyFlags.syncOthers)]
	public int m_ObjectsConstructed;

	[SyncProperty(PropertyFlags.syncOthers)]
	public int m_ObjectsDestroyed;

	[SyncProperty(PropertyFlags.syncOthers)]
	public int m_DebuffsRemoved;

	[SyncProperty(PropertyFlags.syncOthers)]
	public int m_DebuffsAdded;

	[SyncProperty(PropertyFlags.syncOthers)]
	public int m_BuffsAdded;

	[SyncProperty(PropertyFlags.syncOthers)]
	public int m_ConsumablesUsed;

	[SyncProperty(PropertyFlags.syncOthers)]
	public int m_EquipmentUsed;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_TimeEnemiesImmobilised;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_TimeEnemiesSlowed;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_TimeEnemiesKnockedDown;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_DistanceEnemiesKnockedBack;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_TimeCloaked;

	[SyncProperty(PropertyFlags.syncOthers)]
	public int m_FlagsCaptured;

	[SyncProperty(PropertyFlags.syncOthers)]
	public int m_PointsCaptured;

	[SyncProperty(PropertyFlags.syncOthers)]
	public int m_PointsDefendedTime;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_CaptureScore;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_TimeInControlPoint;

	[SyncProperty(PropertyFlags.syncOthers)]
	public int m_Relics;

	[SyncProperty(PropertyFlags.syncOthers)]
	public float m_Energon;

	/// <summary>
	/// Both presence flags default to true for a new record.
	/// </summary>
	[SyncProperty(PropertyFlags.syncOthers)]
	public bool m_InGame = true;

	[SyncProperty(PropertyFlags.syncOthers)]
	public bool m_UserPresent = true;

	[SyncProperty(PropertyFlags.syncOthers)]
	public bool m_BlockedFromPlay;

	/// <summary>
	/// Defaults to an empty array rather than null.
	/// </summary>
	[SyncProperty(PropertyFlags.syncOthers)]
	public WelreLia.Bot[] m_BotsUsed = new WelreLia.Bot[0];
}

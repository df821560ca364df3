using System;
using PropertySystem;
using UnityEngine;

/// <summary>
/// One player's match stats. Every field is marked syncOthers.
/// </summary>
[Serializable]
public class StatsData
{
	[Cpt(PropertyFlags.syncOthers)]
	public int m_ViewID;

	/// <summary>
	/// Starts as an empty string, so name lookups never compare against null for new entries.
	/// </summary>
	[Cpt(PropertyFlags.syncOthers)]
	public string m_Name = string.Empty;

	[Cpt(PropertyFlags.syncOthers)]
	public int m_Kills;

	[Cpt(PropertyFlags.syncOthers)]
	public int m_PlayerKills;

	[Cpt(PropertyFlags.syncOthers)]
	public int m_NPCKills;

	[Cpt(PropertyFlags.syncOthers)]
	public int m_Deaths;

	[Cpt(PropertyFlags.syncOthers)]
	public int m_Assists;

	[Cpt(PropertyFlags.syncOthers)]
	public int m_PlayerAssists;

	[Cpt(PropertyFlags.syncOthers)]
	public int m_NPCAssists;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_SkillScore;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_Score;

	[Cpt(PropertyFlags.syncOthers)]
	public int m_Ping;

	[Cpt(PropertyFlags.syncOthers)]
	public string m_CommanderLevel;

	/// <summary>
	/// Set by AddAutobot and AddDecepticon from Time.time, or overwritten for everyone by
	/// SetJoinedTime.
	/// </summary>
	[Cpt(PropertyFlags.syncOthers)]
	public float m_JoinedTime;

	[Cpt(PropertyFlags.syncOthers)]
	public int m_KillsThisLife;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_DamageTakenThisLife;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_HealingTakenTotal;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_DamageTakenTotal;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_HighestDamageTakenThisLife;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_HealingDoneThisLife;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_DamageDoneThisLife;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_ScoreThisLife;

	[Cpt(PropertyFlags.syncOthers)]
	public int m_DebuffsRemovedThisLife;

	[Cpt(PropertyFlags.syncOthers)]
	public int m_PointsCapturedThisLife;

	/// <summary>
	/// Running total for the current life. The "Highest" field below keeps the best life and is
	/// what leader queries read.
	/// </summary>
	[Cpt(PropertyFlags.syncOthers)]
	public float m_CaptureScoreInOneLife;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_HighestCaptureScoreInOneLife;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_PlayerDamageToShields;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_PlayerDamageToHealth;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_PlayerDamageWithPrimary;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_PlayerDamageWithSpecial;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_PlayerDamageToRobots;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_PlayerDamageToVehicles;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_PlayerDamageAsRobot;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_PlayerDamageAsVehicle;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_NPCDamage;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_ObjectDamage;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_PlayerHealingToShields;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_PlayerHealingToHealth;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_ObjectHealing;

	[Cpt(PropertyFlags.syncOthers)]
	public int m_ObjectsConstructed;

	[Cpt(PropertyFlags.syncOthers)]
	public int m_ObjectsDestroyed;

	[Cpt(PropertyFlags.syncOthers)]
	public int m_DebuffsRemoved;

	[Cpt(PropertyFlags.syncOthers)]
	public int m_DebuffsAdded;

	[Cpt(PropertyFlags.syncOthers)]
	public int m_BuffsAdded;

	[Cpt(PropertyFlags.syncOthers)]
	public int m_ConsumablesUsed;

	[Cpt(PropertyFlags.syncOthers)]
	public int m_EquipmentUsed;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_TimeEnemiesImmobilised;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_TimeEnemiesSlowed;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_TimeEnemiesKnockedDown;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_DistanceEnemiesKnockedBack;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_TimeCloaked;

	[Cpt(PropertyFlags.syncOthers)]
	public int m_FlagsCaptured;

	[Cpt(PropertyFlags.syncOthers)]
	public int m_PointsCaptured;

	[Cpt(PropertyFlags.syncOthers)]
	public int m_PointsDefendedTime;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_CaptureScore;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_TimeInControlPoint;

	[Cpt(PropertyFlags.syncOthers)]
	public int m_Relics;

	[Cpt(PropertyFlags.syncOthers)]
	public float m_Energon;

	/// <summary>
	/// New entries start as in game and present.
	/// </summary>
	[Cpt(PropertyFlags.syncOthers)]
	public bool m_InGame = true;

	[Cpt(PropertyFlags.syncOthers)]
	public bool m_UserPresent = true;

	[Cpt(PropertyFlags.syncOthers)]
	public bool m_BlockedFromPlay;

	/// <summary>
	/// Starts empty rather than null.
	/// </summary>
	[Cpt(PropertyFlags.syncOthers)]
	public WelreLia.Bot[] m_BotsUsed = new WelreLia.Bot[0];
}

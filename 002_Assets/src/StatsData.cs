using System;
using PropertySystem;
using UnityEngine;

/// <summary>
/// One player's match stats. Every field is marked syncOthers.
/// </summary>
[Serializable]
public class StatsData
{
	[Cpt(Cnt.syncOthers)]
	public int m_ViewID;

	/// <summary>
	/// Starts as an empty string, so name lookups never compare against null for new entries.
	/// </summary>
	[Cpt(Cnt.syncOthers)]
	public string m_Name = string.Empty;

	[Cpt(Cnt.syncOthers)]
	public int m_Kills;

	[Cpt(Cnt.syncOthers)]
	public int m_PlayerKills;

	[Cpt(Cnt.syncOthers)]
	public int m_NPCKills;

	[Cpt(Cnt.syncOthers)]
	public int m_Deaths;

	[Cpt(Cnt.syncOthers)]
	public int m_Assists;

	[Cpt(Cnt.syncOthers)]
	public int m_PlayerAssists;

	[Cpt(Cnt.syncOthers)]
	public int m_NPCAssists;

	[Cpt(Cnt.syncOthers)]
	public float m_SkillScore;

	[Cpt(Cnt.syncOthers)]
	public float m_Score;

	[Cpt(Cnt.syncOthers)]
	public int m_Ping;

	[Cpt(Cnt.syncOthers)]
	public string m_CommanderLevel;

	/// <summary>
	/// Set by AddAutobot and AddDecepticon from Time.time, or overwritten for everyone by
	/// SetJoinedTime.
	/// </summary>
	[Cpt(Cnt.syncOthers)]
	public float m_JoinedTime;

	[Cpt(Cnt.syncOthers)]
	public int m_KillsThisLife;

	[Cpt(Cnt.syncOthers)]
	public float m_DamageTakenThisLife;

	[Cpt(Cnt.syncOthers)]
	public float m_HealingTakenTotal;

	[Cpt(Cnt.syncOthers)]
	public float m_DamageTakenTotal;

	[Cpt(Cnt.syncOthers)]
	public float m_HighestDamageTakenThisLife;

	[Cpt(Cnt.syncOthers)]
	public float m_HealingDoneThisLife;

	[Cpt(Cnt.syncOthers)]
	public float m_DamageDoneThisLife;

	[Cpt(Cnt.syncOthers)]
	public float m_ScoreThisLife;

	[Cpt(Cnt.syncOthers)]
	public int m_DebuffsRemovedThisLife;

	[Cpt(Cnt.syncOthers)]
	public int m_PointsCapturedThisLife;

	/// <summary>
	/// Running total for the current life. The "Highest" field below keeps the best life and is
	/// what leader queries read.
	/// </summary>
	[Cpt(Cnt.syncOthers)]
	public float m_CaptureScoreInOneLife;

	[Cpt(Cnt.syncOthers)]
	public float m_HighestCaptureScoreInOneLife;

	[Cpt(Cnt.syncOthers)]
	public float m_PlayerDamageToShields;

	[Cpt(Cnt.syncOthers)]
	public float m_PlayerDamageToHealth;

	[Cpt(Cnt.syncOthers)]
	public float m_PlayerDamageWithPrimary;

	[Cpt(Cnt.syncOthers)]
	public float m_PlayerDamageWithSpecial;

	[Cpt(Cnt.syncOthers)]
	public float m_PlayerDamageToRobots;

	[Cpt(Cnt.syncOthers)]
	public float m_PlayerDamageToVehicles;

	[Cpt(Cnt.syncOthers)]
	public float m_PlayerDamageAsRobot;

	[Cpt(Cnt.syncOthers)]
	public float m_PlayerDamageAsVehicle;

	[Cpt(Cnt.syncOthers)]
	public float m_NPCDamage;

	[Cpt(Cnt.syncOthers)]
	public float m_ObjectDamage;

	[Cpt(Cnt.syncOthers)]
	public float m_PlayerHealingToShields;

	[Cpt(Cnt.syncOthers)]
	public float m_PlayerHealingToHealth;

	[Cpt(Cnt.syncOthers)]
	public float m_ObjectHealing;

	[Cpt(Cnt.syncOthers)]
	public int m_ObjectsConstructed;

	[Cpt(Cnt.syncOthers)]
	public int m_ObjectsDestroyed;

	[Cpt(Cnt.syncOthers)]
	public int m_DebuffsRemoved;

	[Cpt(Cnt.syncOthers)]
	public int m_DebuffsAdded;

	[Cpt(Cnt.syncOthers)]
	public int m_BuffsAdded;

	[Cpt(Cnt.syncOthers)]
	public int m_ConsumablesUsed;

	[Cpt(Cnt.syncOthers)]
	public int m_EquipmentUsed;

	[Cpt(Cnt.syncOthers)]
	public float m_TimeEnemiesImmobilised;

	[Cpt(Cnt.syncOthers)]
	public float m_TimeEnemiesSlowed;

	[Cpt(Cnt.syncOthers)]
	public float m_TimeEnemiesKnockedDown;

	[Cpt(Cnt.syncOthers)]
	public float m_DistanceEnemiesKnockedBack;

	[Cpt(Cnt.syncOthers)]
	public float m_TimeCloaked;

	[Cpt(Cnt.syncOthers)]
	public int m_FlagsCaptured;

	[Cpt(Cnt.syncOthers)]
	public int m_PointsCaptured;

	[Cpt(Cnt.syncOthers)]
	public int m_PointsDefendedTime;

	[Cpt(Cnt.syncOthers)]
	public float m_CaptureScore;

	[Cpt(Cnt.syncOthers)]
	public float m_TimeInControlPoint;

	[Cpt(Cnt.syncOthers)]
	public int m_Relics;

	[Cpt(Cnt.syncOthers)]
	public float m_Energon;

	/// <summary>
	/// New entries start as in game and present.
	/// </summary>
	[Cpt(Cnt.syncOthers)]
	public bool m_InGame = true;

	[Cpt(Cnt.syncOthers)]
	public bool m_UserPresent = true;

	[Cpt(Cnt.syncOthers)]
	public bool m_BlockedFromPlay;

	/// <summary>
	/// Starts empty rather than null.
	/// </summary>
	[Cpt(Cnt.syncOthers)]
	public WelreLia.Bot[] m_BotsUsed = new WelreLia.Bot[0];
}

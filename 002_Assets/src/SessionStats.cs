/*
 * Holds the statistics for a single session: map and mode ids, the bots, weapon and module used,
 * points, time, commander XP awarded, a rewards-finished flag, results, proficiency, earned
 * awards, achievements and power cores. Unlike the stored stats classes, every field carries only
 * the syncOwner flag, not save. The array fields start as empty arrays, except m_BotStats, which
 * starts null.
 */
using System;
using PropertySystem;

[Serializable]
public class SessionStats
{
	[SyncProperty(PropertyFlags.syncOwner)]
	public WelreLia.MapId m_MapUid;
	[SyncProperty(PropertyFlags.syncOwner)]
	public WelreLia.GameModeRulesetId m_GameModeUid;
	[SyncProperty(PropertyFlags.syncOwner)]
	public BotStats[] m_BotStats;
	[SyncProperty(PropertyFlags.syncOwner)]
	public WelreLia.Bot m_BotUid;
	[SyncProperty(PropertyFlags.syncOwner)]
	public WelreLia.WeaponId m_WeaponUid;
	[SyncProperty(PropertyFlags.syncOwner)]
	public WelreLia.BotModuleId m_ModuleUid;
	[SyncProperty(PropertyFlags.syncOwner)]
	public float m_PointsScore;
	[SyncProperty(PropertyFlags.syncOwner)]
	public float m_TimePlayed;
	[SyncProperty(PropertyFlags.syncOwner)]
	public float m_CommanderXPAwarded;
	[SyncProperty(PropertyFlags.syncOwner)]
	public bool m_FinishedEndOfGameRewards;
	[SyncProperty(PropertyFlags.syncOwner)]
	public ResultStats m_ResultStats = new ResultStats();
	[SyncProperty(PropertyFlags.syncOwner)]
	public WeaponProficiencyStats m_WeaponProficiencyStats = new WeaponProficiencyStats();
	[SyncProperty(PropertyFlags.syncOwner)]
	public AwardsEarned[] m_MedalsEarned = new AwardsEarned[0];
	[SyncProperty(PropertyFlags.syncOwner)]
	public AwardsEarned[] m_ChampagneMomentsEarned = new AwardsEarned[0];
	[SyncProperty(PropertyFlags.syncOwner)]
	public AchievementStats[] m_Achievements = new AchievementStats[0];
	[SyncProperty(PropertyFlags.syncOwner)]
	public int[] m_PowerCores = new int[0];
}

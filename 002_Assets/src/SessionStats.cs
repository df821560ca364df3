using System;
using PropertySystem;

[Serializable]
public class SessionStats
{
	[Cpt(PropertyFlags.syncOwner)]
	public WelreLia.MapId m_MapUid;
	[Cpt(PropertyFlags.syncOwner)]
	public WelreLia.GameModeRulesetId m_GameModeUid;
	[Cpt(PropertyFlags.syncOwner)]
	public BotStats[] m_BotStats;
	[Cpt(PropertyFlags.syncOwner)]
	public WelreLia.Bot m_BotUid;
	[Cpt(PropertyFlags.syncOwner)]
	public WelreLia.WeaponId m_WeaponUid;
	[Cpt(PropertyFlags.syncOwner)]
	public WelreLia.BotModuleId m_ModuleUid;
	[Cpt(PropertyFlags.syncOwner)]
	public float m_PointsScore;
	[Cpt(PropertyFlags.syncOwner)]
	public float m_TimePlayed;
	[Cpt(PropertyFlags.syncOwner)]
	public float m_CommanderXPAwarded;
	[Cpt(PropertyFlags.syncOwner)]
	public bool m_FinishedEndOfGameRewards;
	[Cpt(PropertyFlags.syncOwner)]
	public ResultStats m_ResultStats = new ResultStats();
	[Cpt(PropertyFlags.syncOwner)]
	public WeaponProficiencyStats m_WeaponProficiencyStats = new WeaponProficiencyStats();
	/// <summary>
	/// Arrays start empty rather than null, so they can be iterated without null checks.
	/// </summary>
	[Cpt(PropertyFlags.syncOwner)]
	public AwardsEarned[] m_MedalsEarned = new AwardsEarned[0];
	[Cpt(PropertyFlags.syncOwner)]
	public AwardsEarned[] m_ChampagneMomentsEarned = new AwardsEarned[0];
	[Cpt(PropertyFlags.syncOwner)]
	public AchievementStats[] m_Achievements = new AchievementStats[0];
	[Cpt(PropertyFlags.syncOwner)]
	public int[] m_PowerCores = new int[0];
}

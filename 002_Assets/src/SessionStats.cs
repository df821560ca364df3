using System;
using PropertySystem;

[Serializable]
public class SessionStats
{
	[Cpt(Cnt.syncOwner)]
	public WelreLia.MapId m_MapUid;
	[Cpt(Cnt.syncOwner)]
	public WelreLia.GameModeRulesetId m_GameModeUid;
	[Cpt(Cnt.syncOwner)]
	public BotStats[] m_BotStats;
	[Cpt(Cnt.syncOwner)]
	public WelreLia.Bot m_BotUid;
	[Cpt(Cnt.syncOwner)]
	public WelreLia.WeaponId m_WeaponUid;
	[Cpt(Cnt.syncOwner)]
	public WelreLia.BotModuleId m_ModuleUid;
	[Cpt(Cnt.syncOwner)]
	public float m_PointsScore;
	[Cpt(Cnt.syncOwner)]
	public float m_TimePlayed;
	[Cpt(Cnt.syncOwner)]
	public float m_CommanderXPAwarded;
	[Cpt(Cnt.syncOwner)]
	public bool m_FinishedEndOfGameRewards;
	[Cpt(Cnt.syncOwner)]
	public ResultStats m_ResultStats = new ResultStats();
	[Cpt(Cnt.syncOwner)]
	public WeaponProficiencyStats m_WeaponProficiencyStats = new WeaponProficiencyStats();
	/// <summary>
	/// Arrays start empty rather than null, so they can be iterated without null checks.
	/// </summary>
	[Cpt(Cnt.syncOwner)]
	public AwardsEarned[] m_MedalsEarned = new AwardsEarned[0];
	[Cpt(Cnt.syncOwner)]
	public AwardsEarned[] m_ChampagneMomentsEarned = new AwardsEarned[0];
	[Cpt(Cnt.syncOwner)]
	public AchievementStats[] m_Achievements = new AchievementStats[0];
	[Cpt(Cnt.syncOwner)]
	public int[] m_PowerCores = new int[0];
}

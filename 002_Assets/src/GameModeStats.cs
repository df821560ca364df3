using System;
using PropertySystem;

[Serializable]
public class GameModeStats
{
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public WelreLia.GameModeRulesetId m_Uid;
	[Cpt(Cnt.syncOwner | Cnt.save)]
	[Crt]
	public BotStats[] m_BotStats;
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public float m_PointsScore;
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public float m_TimePlayed;
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public ResultStats m_ResultStats = new ResultStats();
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public WeaponProficiencyStats m_WeaponProficiencyStats = new WeaponProficiencyStats();
}

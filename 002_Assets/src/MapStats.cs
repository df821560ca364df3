using System;
using PropertySystem;

[Serializable]
public class MapStats
{
	[Crt]
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public WelreLia.MapId m_Uid;
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	[Crt]
	public GameModeStats[] m_GameModeStats;
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public float m_PointsScore;
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public float m_TimePlayed;
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public ResultStats m_ResultStats = new ResultStats();
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public WeaponProficiencyStats m_WeaponProficiencyStats = new WeaponProficiencyStats();
}

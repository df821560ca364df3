/*
 * Holds one map's totals: map id, the game-mode entries played on it, points, time played, and
 * result and proficiency totals. Every field carries the syncOwner and save flags.
 */
using System;
using PropertySystem;

[Serializable]
public class MapStats
{
	[Crt]
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public WelreLia.MapId m_Uid;
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	[Crt]
	public GameModeStats[] m_GameModeStats;
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public float m_PointsScore;
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public float m_TimePlayed;
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public ResultStats m_ResultStats = new ResultStats();
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public WeaponProficiencyStats m_WeaponProficiencyStats = new WeaponProficiencyStats();
}

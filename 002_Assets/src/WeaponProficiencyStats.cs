/*
 * Counts kills, heals, deaths and assists, plus kill streak, damage score and healing score, for
 * one weapon scope. Every field carries syncOwner and save.
 */
using System;
using PropertySystem;

[Serializable]
public class WeaponProficiencyStats
{
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_Kills;
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_Heals;
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_Deaths;
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_Assists;
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_KillStreak;
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_DamageScore;
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_HealingScore;
}

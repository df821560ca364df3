using System;
using PropertySystem;

[Serializable]
public class WeaponProficiencyStats
{
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_Kills;
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_Heals;
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_Deaths;
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_Assists;
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_KillStreak;
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_DamageScore;
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_HealingScore;
}

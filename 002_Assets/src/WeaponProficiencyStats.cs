using System;
using PropertySystem;

[Serializable]
public class WeaponProficiencyStats
{
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public int m_Kills;
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public int m_Heals;
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public int m_Deaths;
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public int m_Assists;
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public int m_KillStreak;
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public int m_DamageScore;
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public int m_HealingScore;
}

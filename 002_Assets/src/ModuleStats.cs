using System;
using PropertySystem;

[Serializable]
public class ModuleStats
{
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public WelreLia.BotModuleId m_Uid;
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public WeaponProficiencyStats m_WeaponProficiencyStats = new WeaponProficiencyStats();
}

using System;
using PropertySystem;

[Serializable]
public class ModuleStats
{
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public WelreLia.BotModuleId m_Uid;
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public WeaponProficiencyStats m_WeaponProficiencyStats = new WeaponProficiencyStats();
}

/*
 * Holds one bot module's proficiency totals under a weapon entry, keyed by module id.
 */
using System;
using PropertySystem;

[Serializable]
public class ModuleStats
{
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public WelreLia.BotModuleId m_Uid;
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public WeaponProficiencyStats m_WeaponProficiencyStats = new WeaponProficiencyStats();
}

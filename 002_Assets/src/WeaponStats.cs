using System;
using PropertySystem;

[Serializable]
public class WeaponStats
{
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	public WelreLia.WeaponId m_Uid;
	[Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
	[Crt]
	public ModuleStats[] m_ModuleStats;
}

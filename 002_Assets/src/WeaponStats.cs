using System;
using PropertySystem;

[Serializable]
public class WeaponStats
{
	[Cpt(Cnt.syncOwner | Cnt.save)]
	public WelreLia.WeaponId m_Uid;
	[Cpt(Cnt.syncOwner | Cnt.save)]
	[Crt]
	public ModuleStats[] m_ModuleStats;
}

/*
 * Holds one weapon's id and its per-module entries, listed under a bot entry.
 */
using System;
using PropertySystem;

[Serializable]
public class WeaponStats
{
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public WelreLia.WeaponId m_Uid;
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	[Crt]
	public ModuleStats[] m_ModuleStats;
}

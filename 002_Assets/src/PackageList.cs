using System;
using PropertySystem;

/// <summary>
/// A list of packages.
/// </summary>
[Serializable]
public class PackageList
{
	/// <summary>
	/// The list of packages.
	/// </summary>
	[SyncedProperty ( PropertySync.syncOwner )] public Package[] packages;
}

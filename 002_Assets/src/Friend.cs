/*
 * Owner-synced record of one friend: id, name, location, online state and faction, with a
 * pending-removal flag.
 */
using System;

using PropertySystem;

[Serializable]
public class Friend
{
	[SyncedProperty(PropertySync.syncOwner)] public int id;
	[SyncedProperty(PropertySync.syncOwner)] public string displayName;
	[SyncedProperty(PropertySync.syncOwner)] public FriendLocation location;
	[SyncedProperty(PropertySync.syncOwner)] public bool isOnline;
	/// <summary>
	/// The faction defaults to UNKNOWN until one is set.
	/// </summary>
	[SyncedProperty(PropertySync.syncOwner)] public Faction faction = Faction.UNKNOWN;
	[SyncedProperty(PropertySync.syncOwner)] public bool pendingRemoval;
}

/*
 * Owner-synced friend invite entry with an id, a display name and a pending-removal flag.
 */
using System;

using PropertySystem;

[Serializable]
public class FriendInvite
{
	[SyncedProperty(PropertySync.syncOwner)] public int id;
	[SyncedProperty(PropertySync.syncOwner)] public string displayName;
	[SyncedProperty(PropertySync.syncOwner)] public bool pendingRemoval;
}

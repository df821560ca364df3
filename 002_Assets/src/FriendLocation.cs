/*
 * Owner-synced details of a friend's game: game mode id, start time and whether it can be joined.
 */
using System;

using PropertySystem;

[Serializable]
public class FriendLocation
{
	[SyncedProperty(PropertySync.syncOwner)] public string gameModeId;
	[SyncedProperty(PropertySync.syncOwner)] public DateTime timeStartedPlaying;
	[SyncedProperty(PropertySync.syncOwner)] public bool isJoinable;
}

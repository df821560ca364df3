/*
 * Holds the target game mode and matchmaking type, average wait time, packed queue progress, state
 * flags and skill score boundary, each marked as a synced property with syncOwner. ToString
 * unpacks the four faction progress values from progressInQueue through the GetProgress extension
 * and prints stateFlags as hex.
 */
using System;
using PropertySystem;
using uLink;
using SyncMode = PropertySystem.PropertyFlags;

[Serializable]
public class MatchmakingInfo {
	[SyncedProperty(SyncMode.syncOwner)]
	public int targetGameMode;

	[SyncedProperty(SyncMode.syncOwner)]
	public MatchmakingType targetMatchmakingType;

	[SyncedProperty(SyncMode.syncOwner)]
	public int avgWaitTimeForReqGame;

	[SyncedProperty(SyncMode.syncOwner)]
	public int progressInQueue;

	[SyncedProperty(SyncMode.syncOwner)]
	public int stateFlags;

	[SyncedProperty(SyncMode.syncOwner)]
	public int skillScoreBoundary;

	public override string ToString() {
		return string.Format("Game={0} Progres={1}/{2}/{3}/{4} state:0x{5} skillscore:{6}",
			targetGameMode,
			this.GetProgress(MatchmakingProgressField.AUTOBOT_CURRENT),
			this.GetProgress(MatchmakingProgressField.AUTOBOT_REQUIRED),
			this.GetProgress(MatchmakingProgressField.DECEPTICON_CURRENT),
			this.GetProgress(MatchmakingProgressField.DECEPTICON_REQUIRED),
			stateFlags.ToString("X"),
			skillScoreBoundary);
	}
}

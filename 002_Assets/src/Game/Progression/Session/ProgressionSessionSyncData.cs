using System;
using PropertySystem;
using UnityEngine;

namespace Game.Progression.Session
{
	/// <summary>
	/// A container class uses for syncing Progression Session data
	/// </summary>
	[Serializable]
	public class ProgressionSessionSyncDataContainer
	{
		/// <summary>
		/// Differs from updateId because this updateId lives on owner and
		///  does not stream the progression sync data to the server
		/// </summary>
		[SyncProperty(PropertyFlags.syncOwner)]
		public int SyncDataUpdateId;

		/// <summary>
		/// Data associated with all the commander data sync with owner only, used to calculate Progression sessions and perform actions
		///  on Owner only (example: Hud Timer calcs)
		/// </summary>
		[SyncProperty(PropertyFlags.syncOwner)]
		public ProgressionSessionSyncData CommanderSyncData;

		/// <summary>
		/// Data associated with all the bots (not including the one owned by the commander), this array will keep sync with owner only
		///  and is used to update the Choose Bot Screen
		/// </summary>
		[SyncProperty(PropertyFlags.syncOwner)]
		public ProgressionSessionSyncData[] BotSyncData;
	}

	/// <summary>
	/// A container class used for syncing Progression Session data
	/// </summary>
	[Serializable]
	public class ProgressionSessionSyncData
	{
		// Reference to owner progressionData
		[SyncProperty(PropertyFlags.syncOwner)]
		public ProgressionOwner ProgressionDataOwner;
		[SyncProperty(PropertyFlags.syncOwner)]
		public WelreLia.Bot BotId;
		[SyncProperty(PropertyFlags.syncOwner)]
		public bool IsSessionActive;
		[SyncProperty(PropertyFlags.syncOwner)]
		public int StartXP;
		[SyncProperty(PropertyFlags.syncOwner)]
		public int CurrentXP;
		[SyncProperty(PropertyFlags.syncOwner)]
		public int EndXP;
		[SyncProperty(PropertyFlags.syncOwner)]
		public ProgressionSessionLevelSyncData StartLevelInfo = new ProgressionSessionLevelSyncData();
		[SyncProperty(PropertyFlags.syncOwner)]
		public ProgressionSessionLevelSyncData NextLevelInfo = new ProgressionSessionLevelSyncData();
		[SyncProperty(PropertyFlags.syncOwner)]
		public int SessionLevelGainCount;
		/// <summary>
		/// Holds the levels gained this session; SessionLevelGainCount tracks how many of them are
		/// in use.
		/// </summary>
		[SyncProperty(PropertyFlags.syncOwner)]
		public ProgressionSessionLevelSyncData[] SessionLevelGainHistory;
		
	}

	[Serializable]
	public class ProgressionSessionLevelSyncData
	{
		[SyncProperty(PropertyFlags.syncOwner)]
		public int Level;
		[SyncProperty(PropertyFlags.syncOwner)]
		public int LevelXP;
	}
}

/*
 * Declares the per-character record held by the property system, along with the small serializable
 * types nested in it: repair, crafting and booster bay slots, tooltip counters, group members,
 * awards and permission entries. Each field carries a SyncProperty scope built from PropertyFlags,
 * and some also carry PropCheck or Trump markers. Fields with initializers give a new record its
 * starting state, such as fixed-length bay arrays and empty social lists. Fields without one start
 * at their type default: 0, false, or null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using Jboy;
using Game.Progression.SaveData;
using Game.Progression.Session;
using Game;
using PropertySystem;

using UnityEngine;

using Logging;

/// <summary>
/// Fields fall into scope groups. Some are save only, such as the tutorial and guest bot counters.
/// Some are syncOwner without save, such as sessionStats, the friend lists and mutedUntil. Most of
/// the energon and bay state carries syncOwner plus save.
/// </summary>
[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification="This class is instantiated via reflection by the PropertyManager.")] 
[Serializable]
public class CharacterData : PropertyHolder
{
	/// <summary>
	/// Starts at 0 on a new record. AccountData declares a field with the same name and scope, so
	/// each record type keeps its own counter.
	/// </summary>
	[ SyncProperty( PropertyFlags.save ) ] public int					saveSequenceNumber = 0;

	[ SyncProperty( PropertyFlags.all      ) ] public GameModeTier					m_Tier; // Dirtside Passweps are no longer limited by tier. It is now a percentage of Neutral Dirt skill sockets.
	[ SyncProperty( PropertyFlags.all      ) ] public bool					m_ViewedTierCompleteScreen = false;
	[ SyncProperty( PropertyFlags.all      ) ] public bool					isAdmin = false;
	/// <summary>
	/// Of the two bot id fields, only this one carries PropCheck. Neither has an initializer, so
	/// both start at the type default.
	/// </summary>
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ), PropCheck ]
						   public WelreLia.Bot            currentBotId;
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
						   public WelreLia.Bot            lastDeployedBotId;
	/// <summary>
	/// The three MTX fields have no initializer and are null on a new record, unlike the friend and
	/// tooltip arrays, which start empty.
	/// </summary>
	[ SyncProperty( PropertyFlags.save     ) ] public MTXEntitlementData[] MTXEntitlements;
	[ SyncProperty( PropertyFlags.save     ) ] public MTXWalletUpdate[]    MTXWalletUpdates;
	[ SyncProperty( PropertyFlags.save     ) ] public MTXWalletUpdateTransaction MTXPendingWalletUpdateTransaction;
	[ SyncProperty( PropertyFlags.save     ), Trump ] public long			LastTransactionTime = 0;

	/// <summary>
	/// Stays Faction.UNKNOWN until something assigns a faction.
	/// </summary>
	[ SyncProperty( PropertyFlags.all         ) ]                     public Faction					faction			= Faction.UNKNOWN;
	/// <summary>
	/// Stored as a float, while TrickleCapacity beside it is an int with no initializer, so the
	/// capacity starts at 0.
	/// </summary>
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ), Trump, PropCheck ]  public float				TrickleBucket = 0.0f;
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ), PropCheck ]		public int						TrickleCapacity;

	/// <summary>
	/// Starts at 1000, whereas EnergonCapacity below has no initializer and starts at 0.
	/// </summary>
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ), PropCheck ]  public int                 EnergonBotCapacity = 1000;

	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ), PropCheck ]		public int						EnergonCapacity;
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ), PropCheck ]		public int						MaxCraftingJobs;
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ), PropCheck ]		public int						MaxBoostJobs;
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ), PropCheck ]		public int						EnergonMainStore;
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ), PropCheck ]		public int						RefinedEnergonStore; // Once the refinery is built, starts off at ENERGON_REFINERY_CAP_1
	/// <summary>
	/// Carries only syncOwner, without save, unlike the raw and refined stores next to it.
	/// </summary>
	[ SyncProperty( PropertyFlags.syncOwner ), PropCheck ]				public int						RedEnergonStore;
	/// <summary>
	/// Fixed at 16 entries when the record is built. RepairBayNumBots is a separate saved count,
	/// not this array's length.
	/// </summary>
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ), PropCheck ]		public _RepairBayInfo[]			RepairBayData = ArrayHelpers.CreateFilledByNew<_RepairBayInfo>(16);
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ), PropCheck ]		public int						RepairBayNumBots; // Repair bays, once the Repair bay is built, is starts at 3-6.
	/// <summary>
	/// A pool of 64 slots. CraftingNumJobs counts the occupied ones, and MaxCraftingJobs is stored
	/// apart from this length.
	/// </summary>
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ), PropCheck ]		public _CraftingInfo[]			CraftingBayData = ArrayHelpers.CreateFilledByNew<_CraftingInfo>(64);
	/// <summary>
	/// Has no initializer, so job ids count up from 0 on a new record.
	/// </summary>
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ), PropCheck ]		public int						CraftingLastJobID;   // used to increment ids of most recently added job id
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ), PropCheck ]		public int						CraftingNumJobs = 0;                 // Number of jobs that are occupied (non zero)
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ), PropCheck ]		public int						BoostersNumJobs = 0;                 // Number of jobs that is currently boosted (i.e., NOT empty) 
	/// <summary>
	/// Sixteen slots, with BoostersNumJobs tracking how many are in use.
	/// </summary>
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ), PropCheck ]		public _BoostersInfo[]			BoostersBayData = ArrayHelpers.CreateFilledByNew<_BoostersInfo>(16);
	/// <summary>
	/// Starts as an empty array rather than null, so Length can be read on a new record without a
	/// null check.
	/// </summary>
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ) ]
											public CombatTooltipCallouts[] CombatTooltipCalloutsData = new CombatTooltipCallouts[0];
	/// <summary>
	/// These four are plain ints starting at 0; nothing in this class keeps them within any range.
	/// </summary>
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ), PropCheck ]		public int						DonatedRawEnergon = 0;
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ), PropCheck ]		public int						DonatedRefinedEnergon = 0;
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ), PropCheck ]		public int						DonationPercentage = 0;
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ), PropCheck ]		public int						BotWithdrawlPercentage = 0;

	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ), PropCheck ]		public int						EnergonBotStore = 0; //enrgon store it the bot's itself, 0 at start

	/// <summary>
	/// Read as a bit set: for example, a value of 9 is 1 + 8, so the MTX bit and the unseen cartel
	/// crafting bit are both set.
	/// </summary>
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ), PropCheck ]		public int						HangarTutorialFlags = 0; // this boolean struct is used to track which 'tutorials' a player has seen
													// bit 1 = MTX
													// bit 2 = Add/Remove Boosters
													// bit 4 = unused - available!
													// bit 8 = unseen cartel crafting

	// this hash table tracks new cargo that is discovered in the game session (inventory gets updated after)
	// different containers are used to show different categories of cargo
	[ SyncProperty( PropertyFlags.all ), PropCheck ]	public Inventory				inventory = new Inventory();

	/// <summary>
	/// commanderStats is saved, while sessionStats on the next line is owner-synced only, so it is
	/// not carried by the save scope.
	/// </summary>
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ), PropCheck ]	public CommanderStats				commanderStats = new CommanderStats();
	[ SyncProperty( PropertyFlags.syncOwner   ), PropCheck ]	public SessionStats					sessionStats = new SessionStats();

	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save  ), PropCheck ]	public SaveDataBotStatInfo		BotStatInfo = new SaveDataBotStatInfo();
	/// <summary>
	/// Each of these three per-map counters starts at 0 on a new record.
	/// </summary>
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save  ) ]	public int						CurrentEnergonEarnedInMap = 0;// An account is linked to a single bot, this value keeps track of current amount of energon acumulated in the map
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save  ) ]	public int						CurrentRelicsEarnedInMap = 0; // number of relics earned in the map, will be put in session data, when session begins
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save  ) ]	public int						CurrentFactionWarPointsEarnedInMap = 0;
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save  ) ]	public bool						WasVehicle = false;

	/// <summary>
	/// Has no initializer, so it is null until progression data is assigned. The session container
	/// on the next line has no save flag.
	/// </summary>
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save  ) ]	public SaveDataProgression		CharacterProgressionInfo;
	[ SyncProperty( PropertyFlags.syncOwner ) ]									public ProgressionSessionSyncDataContainer		ProgressionSessionInfoCommander;
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save  ) ]			public int						lastKnownLevelUp;
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save  ) ]		public bool						DebugVehicleCombat = false;

	/// <summary>
	/// A byte, so it holds only values from 0 to 255.
	/// </summary>
	[ SyncProperty( PropertyFlags.syncOthers  ), Trump ]					public byte					m_ProxyPacketCount;	// Count proxy packets per server frame. 

	[ SyncProperty( PropertyFlags.syncOwner ) ]						public MatchmakingInfo			matchmakingInfo = new MatchmakingInfo();
	/// <summary>
	/// Uses syncOthers, not syncOwner, unlike matchmakingInfo above it.
	/// </summary>
	[ SyncProperty( PropertyFlags.syncOthers ) ]						public PlayerControlState		m_PlayerControlState = new PlayerControlState();

	/// <summary>
	/// Save only and has no initializer, so it is null on a new record.
	/// </summary>
	[ SyncProperty( PropertyFlags.save        ) ]						public string					tutorialMap;
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save        ) ]		public TutorialSequence.TutorialState	tutorialCompletion;
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save ) ]				public bool					   tutorialKnowledgeBaseCalloutWatched = false;
	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save  ) ]				public ItemUnlocks				itemUnlockTracker;
	/// <summary>
	/// Both tutorial markers start at -1 rather than 0, so a record that has never been set differs
	/// from a stored zero.
	/// </summary>
	[ SyncProperty( PropertyFlags.save  ) ]								public int					   tutorialProgress = -1;
	[ SyncProperty( PropertyFlags.save  ) ]								public int					   tutorialSharedSectionId = -1;
	/// <summary>
	/// Guest bot bookkeeping is save only: a timestamp as a long, plus requested and awarded
	/// counts, all starting at 0.
	/// </summary>
	[ SyncProperty( PropertyFlags.save  ) ]								public long					   lastGuestBotUsage = 0;
	[ SyncProperty( PropertyFlags.save  ) ]								public int					   requestedGuestBotCount = 0;
	[ SyncProperty( PropertyFlags.save  ) ]								public int					   awardedGuestBotCount = 0;

	/// <summary>
	/// Neither limit has an initializer or a save flag, so both start at 0.
	/// </summary>
	[ SyncProperty( PropertyFlags.syncOwner ) ]								public int					   maxFriendCount;
	[ SyncProperty( PropertyFlags.syncOwner ) ]								public int					   maxIgnoreCount;
	/// <summary>
	/// Uses syncAll and is constructed up front, so groupInfo.ToString can run on a new record.
	/// </summary>
	[ SyncProperty( PropertyFlags.syncAll   ) ]								public GroupInfo				groupInfo = new GroupInfo();

	/// <summary>
	/// This is important data that must be kept private.  PROXY ONLY>
	/// </summary>
	[SyncProperty(PropertyFlags.syncOwner)]
	public Friend[] friendList = new Friend[0];

	/// <summary>
	/// Like friendList, starts as an empty array and has only owner scope.
	/// </summary>
	[SyncProperty(PropertyFlags.syncOwner)]
	public FriendInvite[] friendInviteList = new FriendInvite[0];

	[SyncProperty(PropertyFlags.syncOwner)]
	public Ignore[] ignoreList = new Ignore[0];

	/// <summary>
	/// Save only and starts empty, not null.
	/// </summary>
	[ SyncProperty( PropertyFlags.save       ) ] public WelreLia.TrackedReward[] TrackedRewards = new WelreLia.TrackedReward[0];

	/// <summary>
	/// Carries syncAll plus PropCheck, as do the entries nested inside it.
	/// </summary>
	[ SyncProperty( PropertyFlags.syncAll    ), PropCheck ]  public PermissionsList 	actionPermissionList = new PermissionsList();

	[ SyncProperty( PropertyFlags.syncOwner | PropertyFlags.save) ]            public string					LastGameModeName = "Hangar"; // Save current game mode to be selected on next login.
	
	[ SyncProperty( PropertyFlags.syncOwner)]                             public float initialSkillScore;

	/// <summary>
	/// Has no initializer, so it starts at default(DateTime), which is DateTime.MinValue.
	/// </summary>
	[ SyncProperty( PropertyFlags.syncOwner)]                             public DateTime mutedUntil;

	/// <summary>
	/// Has no initializer, so it stays null until packages are assigned.
	/// </summary>
	[ SyncProperty( PropertyFlags.syncOwner)]                  public PackageList billingPackages;

	/// <summary>
	/// A new record starts with honour 100 (from Honour.INITIAL_HONOUR), a reward multiplier of 1,
	/// no pending adjustment and the reduced screen marked as viewed.
	/// </summary>
	[ SyncProperty( PropertyFlags.all ) ]                            public float m_Honour = Honour.INITIAL_HONOUR;
	[ SyncProperty( PropertyFlags.all ) ]                            public float m_HonourRewardMultiplier = 1.0f;
	[ SyncProperty( PropertyFlags.all ) ]                            public float m_PendingHonourAdjustment = 0.0f;
	[ SyncProperty( PropertyFlags.all ) ]                            public bool m_ViewedHonourReducedScreen = true;
	
	/// <summary>
	/// GameModeTier.Invalid means no match has been started yet.
	/// </summary>
	[ SyncProperty( PropertyFlags.all ) ]                            public GameModeTier m_TierAtStartOfLastMatch = GameModeTier.Invalid;

	//repairpack refunded count
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int RepairPacksRefunded = 0;

}

/// <summary>
/// Holds the starting honour value used by CharacterData.m_Honour.
/// </summary>
public class Honour
{
	/// <summary>
	/// Being const, its value is compiled into every use, so changing it needs each assembly that
	/// uses it to be rebuilt.
	/// </summary>
	public const float INITIAL_HONOUR = 100f;
}

/// <summary>
/// One entry per repair bay slot; CharacterData builds 16 of them.
/// </summary>
[Serializable]
public class _RepairBayInfo
{
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save), Trump, PropCheck]
	public int repairtime;

	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save), PropCheck]
	public int botid;

	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save), PropCheck]
	public int baynum;

	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save), PropCheck]
	public bool repairedbyenergon;

	/// <summary>
	/// Six slots per bay entry, allocated whenever an entry is constructed.
	/// </summary>
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save), Trump, PropCheck]
	public int[] repairtimes = new int[6];
}

/// <summary>
/// One crafting slot. All five fields start at 0, and CharacterData keeps 64 of these.
/// </summary>
[Serializable]
public class _CraftingInfo
{
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save), PropCheck]
	public int time;

	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save), PropCheck]
	public int itemid;

	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save), PropCheck]
	public int jobid;

	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save), PropCheck]
	public int quantity;

	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save), PropCheck]
	public int mtxflag;
}

/// <summary>
/// One booster slot with an id and a time, both starting at 0.
/// </summary>
[Serializable]
public class _BoostersInfo
{
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save), PropCheck]
	public int boosterid;

	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save), PropCheck]
	public int time;
}

/// <summary>
/// Only displayName is syncAll; the bot, tier and game mode fields are synced to the owner only.
/// </summary>
[Serializable]
public class GroupMemberInfo
{
	[ SyncProperty( PropertyFlags.syncAll   ) ] public string	displayName;
	[ SyncProperty( PropertyFlags.syncOwner ) ] public WelreLia.Bot	botId;
	[ SyncProperty( PropertyFlags.syncOwner ) ] public GameModeTier	tier;
	[ SyncProperty( PropertyFlags.syncOwner ) ] public string gameMode;

	public override string ToString()
	{
		// String.Format prints a null displayName or gameMode as empty text, for example ": botId
		// = ..., tier = ..., gameMode = ".
		return string.Format("{0}: botId = {1}, tier = {2}, gameMode = {3}",
			displayName, botId, tier, gameMode);
	}
}

[Serializable]
public class GroupInfo
{
	[ SyncProperty( PropertyFlags.syncAll   ) ] public GroupMemberInfo[]	members = new GroupMemberInfo[0];
	[ SyncProperty( PropertyFlags.syncOwner ) ] public string[]			invitations = new string[0];

	public override string ToString()
	{
		// Needs members and invitations to be non-null, which the empty-array defaults provide.
		// With both empty, the result is "no members, no invitations".
		return string.Format("{0}, {1}", (members.Length == 0 ? "no members" : "members: " + members.ListToString()), (invitations.Length == 0 ? "no invitations" : "invitations: " + invitations.ListToString()));
	}
}

/// <summary>
/// Per-bot callout counters. Each starts at 5 except weaponCallouts, which starts at 25.
/// </summary>
[Serializable]
public class CombatTooltipCallouts
{
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int botID;

	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int equipment1Callouts = 5;

	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int equipment2Callouts = 5;

	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int equipment3Callouts = 5;

	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int consumable1Callouts = 5;  // Bot Repair

	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int consumable2Callouts = 5;  // deployable recon

	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int consumable3Callouts = 5;  // deployable sensor

	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int weaponCallouts = 25;  // Weapon is fired 25 times before the callout disappears.
}
/// <summary>
/// Award entry: an id, a total earned count and a newly earned count, with both counts starting at
/// 0.
/// </summary>
[Serializable]
public class AwardsEarned
{
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_AwardlID;

	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_EarnedCount = 0;
	[SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
	public int m_newlyEarnedCount = 0;
}

[Serializable]
public class PermissionsList
{
	/// <summary>
	/// Starts as an empty array. The list and its entries are all syncAll with PropCheck.
	/// </summary>
	[ SyncProperty( PropertyFlags.syncAll ), PropCheck ] public PermissionEncoder[] actionPermissions = new PermissionEncoder[0];
}
/// <summary>
/// Pairs an action type name with an int; both fields have no initializer.
/// </summary>
[Serializable]
public class PermissionEncoder
{
	[ SyncProperty( PropertyFlags.syncAll ), PropCheck ] public string actionTypeName;
	[ SyncProperty( PropertyFlags.syncAll ), PropCheck ] public int actionChecker;
}

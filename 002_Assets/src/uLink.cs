/// <summary>
/// Declares shared enums, delegates, interfaces, plain data structs and constant holders for game,
/// pathfinding, audio, matchmaking and social code, with no behavior of its own. Several enums are
/// bit flags whose members are single powers of two, meant to be combined with bitwise OR and
/// tested with AND. Other enums depend on explicit values, aliases or gaps, and the comments below
/// trace those values. Delegates fix the signatures of callbacks that other code raises, and
/// interfaces fix the calls that implementers must provide. Nothing here holds mutable shared state
/// or needs calls in a set order.
/// </summary>
public enum Cbn
{
	Lane01,
	Lane02,
	Lane03,
}

public enum ChallengeCancelledReason
{
	TIME_OUT,
	SERVICE_UNAVAILABLE,
	SENDER_CANCELLED,
	SENDER_WENT_OFFLINE,
	SENDER_LEFT_SOCIAL,
	SENDER_LEFT_GROUP,
	RECEIVER_WENT_OFFLINE,
	RECEIVER_LEFT_SOCIAL,
	RECEIVER_LEFT_GROUP,
}

public enum SystemMessageType
{
	All,
	Global,
	System,
	Group,
	Friend,
	Ignore,
	Clan,
}

public enum PathState
{
	Created,
	PathQueue,
	Processing,
	ReturnQueue,
	Returned,
}

public enum Ccc
{
	VALIDATED,
	NOT_VALIDATED,
	SERVER_ERROR,
}

public enum Cccb
{
	PlayContinuous,
	PlayOnAdvance,
}

/// <summary>
/// Handlers receive both the previous and the new stage, so they can react to a particular
/// transition without storing the old stage themselves.
/// </summary>
public delegate void FactionWarStageChangedCallback(FactionWarStage previousStage, FactionWarStage newStage);

public enum CapturePointId
{
	CapturePointA,
	CapturePointB,
	CapturePointC,
}

public enum TextType
{
	none,
	owner,
	others,
	server,
	count,
}

/// <summary>
/// The constraint limits TAttribute to attribute types. CheckField is given the field, whether it
/// was inherited, its declaring type and its attributes, and returns a yes-or-no answer for that
/// field. CoalesceAttributes turns the attributes of several cached fields into one array.
/// </summary>
public interface IAttributedFieldSelector<TAttribute> where TAttribute : System.Attribute
{
	bool CheckField(System.Reflection.FieldInfo field, bool isInherited, System.Type declaringType, TAttribute[] attributes);
	TAttribute[] CoalesceAttributes(AttributedFieldCache<TAttribute>.Field[] fields);
}

/// <summary>
/// NotCalculated has value 0, so a freshly defaulted field or array element of this type reads as
/// NotCalculated until something assigns it.
/// </summary>
public enum PathCompleteState
{
	NotCalculated,
	Error,
	Complete,
	Partial,
}

public interface IFunnelGraph
{
	/// <summary>
	/// The method returns void, so the corridor comes back only through the caller-supplied left
	/// and right lists. The caller owns those lists and must allocate them before the call.
	/// </summary>
	void BuildFunnelCorridor(System.Collections.Generic.List<Pathfinding.GraphNode> path, int startIndex, int endIndex, System.Collections.Generic.List<UnityEngine.Vector3> left, System.Collections.Generic.List<UnityEngine.Vector3> right, PortalCheckDelegate portalCheck);
	/// <summary>
	/// Like BuildFunnelCorridor, it hands its output back only by writing into the left and right
	/// lists that the caller passes in.
	/// </summary>
	void AddPortal(Pathfinding.GraphNode fromNode, Pathfinding.GraphNode toNode, System.Collections.Generic.List<UnityEngine.Vector3> left, System.Collections.Generic.List<UnityEngine.Vector3> right);
}

public enum Cdcb
{
	Single,
	Loop,
}

public enum AAMode
{
	FXAA2,
	FXAA3Console,
	FXAA1PresetA,
	FXAA1PresetB,
	NFAA,
	SSAA,
	DLAA,
}

public delegate void Cdlb(bool state, bool flag);

public enum ChatFilter
{
	none,
	tabGlobal,
	tabPrivate,
	tabGroup,
	tabSystem,
	tabInfo,
	tabGlobalInterFaction,
	tabGlobalRadio,
}

public enum Ce
{
	ConstructionHUD,
	DefenseHUD,
}

public enum ClientType
{
	GAME_DEFAULT,
	COMPANION_ANDROID,
	COMPANION_IOS,
}

public enum Cecb
{
	OnPlayEventAction,
	OnAdvanceSequenceEventAction,
	OnMusicSync,
}

public enum LensFlareStyle
{
	Ghosting,
	Anamorphic,
	Combined,
}

/// <summary>
/// The delegate receives the old and the new value, so a handler can compute the change (newValue -
/// oldValue) without keeping its own copy.
/// </summary>
public delegate void ObjectiveChangedCallback(int oldValue, int newValue);

public enum BotRigType
{
	RigA,
	RigB,
	RigC,
}

/// <summary>
/// Each member occupies one bit of the underlying int, so several flags can be OR-ed into one
/// value. For example, UseBoost | DeployMine is 4 | 8 = 12. None (0) means that no bit is set.
/// </summary>
[EnumDisplay(EnumDisplayMode.HideAndKeepOff)]
public enum ProgressStateFlags
{
	None = 0,
	UseRobotMovement = (1 << 0),
	UseVehicleAccelerate = (1 << 1),
	UseBoost = (1 << 2),
	DeployMine = (1 << 3),
	UseShield = (1 << 4),
	UseMouseSteer = (1 << 5),
	UseMouseLook = (1 << 6),
	FireWeapon1 = (1 << 7),
	FireWeapon2 = (1 << 8),
	FireWeapon3 = (1 << 9),
	UseSpecial1 = (1 << 10),
	UseSpecial2 = (1 << 11),
	UseSpecial3 = (1 << 12),
	UseEquipment1 = (1 << 13),
	UseEquipment2 = (1 << 14),
	UseEquipment3 = (1 << 15),
	AttemptTransform = (1 << 16),
	Transform = (1 << 17),
	LookAtATarget = (1 << 18),
	WeaponLockOn = (1 << 19),
	WeaponLockOff = (1 << 20),
	TakeDamageShield = (1 << 21),
	TakeDamageSpark = (1 << 22),
	TakeDamageAny = (1 << 23),
	EnterCombat = (1 << 24),
	HitTarget = (1 << 25),
	FireVehicleWeapon = (1 << 26),
	UseVehicleSpecial = (1 << 27),
	EquipWeapon1 = (1 << 28),
	EquipWeapon2 = (1 << 29),
	EquipWeapon3 = (1 << 30),
	/// <summary>
	/// 1 &lt;&lt; 31 sets the sign bit of the int, so this member's value is -2147483648. With it,
	/// all 32 bits are taken, and a further flag needs a wider underlying type.
	/// </summary>
	ViewedLoadoutTooltips = (1 << 31),
}

/// <summary>
/// Because the underlying type is byte, only bits 0 to 7 can hold flags, and a shift of 8 or more
/// does not fit. Global uses bit 0.
/// </summary>
[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
public enum Ces : byte
{
	None = 0,
	Global = (1 << 0),
}

public enum LoginMode
{
	SOFT,
	HARD,
}

public enum Cfcb
{
	OnPlay,
	OnSwitch,
	OnEnd,
	OnMusicSync,
}

public enum Cfl
{
	Basic,
	Complex,
}

public delegate bool MapGameModeStatsPredicate(MapStats mapStats, GameModeStats gameModeStats);

public enum OffenceType
{
	SPAMMING,
	INAPPROPRIATE_BEHAVIOUR,
	OFFENSIVE_NAME,
	MACROING,
}

public enum DisplayNameSettingResult
{
	OK,
	USED,
	SERVER_ERROR,
}

public enum ButtonAction
{
	build,
	grouping,
	friendInvite,
	privateMessage,
	report,
	ignore,
}

public enum Cgl
{
	Auto,
	On,
	Off,
}

public interface IExtractRateMultiplierProvider
{
	float GetExtractRateMultiplier(Faction faction);
}

/// <summary>
/// Flags use bits 0 through 18. The first free bit is 1 &lt;&lt; 19. No member has value 0, so a
/// cleared value has no name.
/// </summary>
public enum Cgp
{
	VFX_BEAM1_ACTIVE = (1 << 0),
	VFX_BEAM2_ACTIVE = (1 << 1),
	VFX_OVERHEATCHARGE1_ACTIVE = (1 << 2),
	VFX_OVERHEATCHARGE2_ACTIVE = (1 << 3),
	VFX_COOLING1_ACTIVE = (1 << 4),
	VFX_COOLING2_ACTIVE = (1 << 5),
	VFX_MUZZLEFLASH1_ACTIVE = (1 << 6),
	VFX_MUZZLEFLASH2_ACTIVE = (1 << 7),
	VFX_MELEE1_ACTIVE = (1 << 8),
	VFX_MELEE2_ACTIVE = (1 << 9),
	WEAPON_OVERHEAT_STATE_FIRING = (1 << 10),
	VFX_ARE_SPECIAL = (1 << 11),
	VFX_BODY1_ACTIVE = (1 << 12),
	VFX_BODY2_ACTIVE = (1 << 13),
	VFX_FULLYCHARGED1_ACTIVE = (1 << 14),
	VFX_FULLYCHARGED2_ACTIVE = (1 << 15),
	IK_LEFT_ACTIVE = (1 << 16),
	IK_RIGHT_ACTIVE = (1 << 17),
	IS_STUNNED_OR_KNOCKEDDOWN = (1 << 18),
	/// <summary>
	/// This is a count of the bit positions in use (0 to 18), not a flag. Read as bits, 19 is
	/// 0b10011, which equals VFX_BEAM1_ACTIVE | VFX_BEAM2_ACTIVE | VFX_COOLING1_ACTIVE. It must
	/// therefore never be OR-ed into a mask.
	/// </summary>
	NUM_BITS_USED = 19,
	}

public enum ComponentState
{
	WaitingToPlay,
	Playing,
	WaitingToStop,
	ScheduledToStop,
	Stopped,
	Paused,
	Virtual,
	LostFocus,
}

public enum Chl
{
	Screen,
	Add,
}

public delegate void OnPathDelegate(Pathfinding.Path path);

/// <summary>
/// These are int constants rather than enum members, so they can be passed where an int is expected
/// without a cast.
/// </summary>
public static class Chm
{
	public const int CriticalForBotInstantiate = 0;
	public const int General = 1;
}

public enum Chs
{
	None,
	Main,
	Milestone,
	Release,
}

public struct BotRepairInfo
{
	public int repairtime;
	public float repairpercentage;
	public bool bCurrentlyRepairing;
	public bool bLocked;
}

public enum Cibb
{
	NotLoaded,
	Loading,
	Loaded,
}

public enum LogSeverity
{
	Error,
	Warning,
	Info,
}

public interface Cieb
{
	void UpdateData(string data);
	void Init();
}

public enum Cil
{
	Simple,
	Advanced,
}

public delegate UnityEngine.Vector3[] GetNextTargetDelegate(Pathfinding.Path path, UnityEngine.Vector3 position);

public enum StagingTarget
{
	None,
	Development,
	Stable,
	Live,
}

/// <summary>
/// INVALID is 0, so a defaulted Status reads as INVALID rather than as any running or finished
/// state.
/// </summary>
public enum Status
{
	INVALID,
	RUNNING,
	SUCCESS,
	FAILURE,
}

public struct CurrentRepairJobInfo
{
	public int TimeIndex;
	public int OriginalTime;
	public int CurrentTime;
	public float CurrentRepairPercentage;
	public int AdjustedTime;
	public int EnergonCost;
	public int NumRepairPacksRequired;
}

public enum Cjbb
{
	DataPath,
	PersistentDataPath,
	StreamingAssetsPath,
}

/// <summary>
/// Numbering starts at 1, so default(Dof34QualitySetting) is 0 and matches no member.
/// </summary>
public enum Dof34QualitySetting
{
	OnlyBackground = 1,
	BackgroundAndForeground = 2,
}

public delegate void GraphNodeDelegate(Pathfinding.GraphNode node);

public enum TurretType
{
	FACTION_TURRET,
	BASE_TURRET,
	BUILDING_TURRET,
}

public interface IDownloadFailureHooks
{
	void OnFailedToDownload();
	void OnSucceededAfterFailures();
}

/// <summary>
/// UnknownError has value 0, so an error code that was never assigned reads as UnknownError.
/// </summary>
public enum AppErrorCode
{
	UnknownError,
	ConnectionLost,
	MapLoadFailed,
	DuplicatedSignOn,
	ServerRestart,
	NoFaction,
	GameSave_SaveFailed,
	GameSave_LoadFailed,
	SsoAuthenticationFailed,
	DisconnectedFromServer,
	ConnectionFailed,
	InvalidVersion,
	Banned,
	InactivityKicked,
	NewVersionAvailable,
	InDebt,
	InvalidDisplayName,
	ServerFull,
	ServerNotAcceptingUser,
	HandoverFailed,
}

public struct CraftingJobInfo
{
	public int time;
	public int itemid;
	public int jobid;
	public int quantity;
	public int mtxflag;
	public float percentcomplete;
}

/// <summary>
/// Only High is given a value. The compiler counts upward from it, so Medium is 3 and Low is 4, and
/// 0 (the default) matches no member.
/// </summary>
public enum DofResolution
{
	High = 2,
	Medium,
	Low,
}

public delegate void OnGraphDelegate(Pathfinding.NavGraph item);

public enum FanfareMode
{
	Default,
	PvE,
	Tutorial,
	/// <summary>
	/// PvP is an alias with the same value 0 as Default. Comparisons cannot tell the two apart, and
	/// parsing either name yields the same value.
	/// </summary>
	PvP = Default,
}

public interface IGameItem
{
	int GetItemUID();
	TextID GetLocalisedNameTextID();
	TextID GetLocalisedDescriptionTextID();
	string GetIconName();
	RecipeItem[] GetRecipe();
	bool GetExcludeFromDatabase();
	ItemUnlockData GetItemUnlockData();
	AbilityCategory GetAbilityCategory();
}

/// <summary>
/// ClipBundlePrefix and ClipBundleAggregate hold the identical string, so a prefix test against one
/// also matches the other. Aggregate differs only in its second character.
/// </summary>
public static class Ckr
{
	public const string ClipBundlePrefix = "/#";
	public const string ClipBundleAggregate = "/#";
	public const string Aggregate = "/*";
	public const string AnonymousPrefix = "/";
}

public struct BoostersJobInfo
{
	public int boosterid;
	public int time;
}

public enum DofBlurriness
{
	/// <summary>
	/// Values 1, 2 and 4 are powers of two, but only one level is meant to be set at a time;
	/// default(DofBlurriness) is 0 and matches no member.
	/// </summary>
	Low = 1,
	High = 2,
	VeryHigh = 4,
}

public delegate void OnScanDelegate(AstarPath astarPath);

public enum AbilityCategory
{
	None,
	Offensive,
	Defensive,
	Utility,
}

public interface IGameMode
{
	/// <summary>
	/// Every member of this interface is a get-only property. Implementers therefore expose game
	/// mode settings, and callers can read but not assign them through this interface.
	/// </summary>
	WelreLia.GameModeId GameModeId { get; }
	int Id { get; }
	string name { get; }
	string BaseName { get; }
	Map map { get; }
	/// <summary>
	/// IGameMode does not extend IGameModeRuleset; it exposes a ruleset through this property
	/// instead. Same-named flags such as hasTimeLimit or backFill are separate members on each
	/// interface, and the two can return different values.
	/// </summary>
	IGameModeRuleset gameModeTemplateRuleset { get; }
	bool IsGameModeEnabledByDefault { get; }
	PlayStyle PlayStyle { get; }
	System.Collections.Generic.List<GameModeModification> AvailableModifications { get; }
	System.Collections.Generic.List<GameModeModification> ActiveModifications { get; }
	bool IsEnabledInQuickMatch { get; }
	int playerLimit { get; }
	FactionCounts playerLimits { get; }
	bool hasTimeLimit { get; }
	System.TimeSpan timeLimit { get; }
	bool isFactionSpecific { get; }
	Faction allowedFaction { get; }
	bool isSpecificFactionAttacking { get; }
	Faction attackingFaction { get; }
	GameModeTier Tier { get; }
	bool DisableTagPlatesOnGameStart { get; }
	System.TimeSpan ReadyTime { get; }
	System.TimeSpan NotificationTimeRunningOut { get; }
	int NotificationWinningWhenOppoentLivesReaches { get; }
	float NotificationScorePercentage { get; }
	bool hasLimitedLives { get; }
	int lives { get; }
	int attackerLives { get; }
	int defenderLives { get; }
	bool hasInventory { get; }
	int invMiningTowerCount { get; }
	int invTurretCount { get; }
	bool hasObjectives { get; }
	GameModeObjective[] objectives { get; }
	bool canHavePublicMissions { get; }
	System.Collections.Generic.List<string> excludedPublicMissions { get; }
	bool hasRespawnTicketTriggers { get; }
	RespawnTicketsTrigger.Config[] respawnTicketTriggers { get; }
	bool hasScoreTarget { get; }
	int scoreTarget { get; }
	int attackerScoreTarget { get; }
	int defenderScoreTarget { get; }
	bool hasTutorial { get; }
	bool hasCapturePoints { get; }
	KOTHCapturePointComponent.CapturePointActivationRule[] capturePointActivationRules { get; }
	bool isRaidable { get; }
	WelreLia.ObjectiveRaid attackerRaidObjective { get; }
	int attackerObjectiveXPReward { get; }
	int attackerObjectiveRelicReward { get; }
	int attackerRaidObjectiveTarget { get; }
	WelreLia.ObjectiveRaid defenderRaidObjective { get; }
	int defenderRaidObjectiveTarget { get; }
	WelreLia.ObjectiveRaid gateClosedObjective { get; }
	int gateClosedObjectiveTarget { get; }
	WelreLia.ObjectiveRaid attackerRespawnsDisabledObjective { get; }
	int attackerRespawnsDisabledObjectiveTarget { get; }
	string respawnDisabledMessage { get; }
	string invasionGateClosedMessage { get; }
	bool imbalancedTeams { get; }
	int autobotLimit { get; }
	int decepticonLimit { get; }
	BalanceSetting BalanceSettings { get; }
	bool hasRewards { get; }
	GameModeRewards rewards { get; }
	bool hasRaidDispatcher { get; }
	RaidDispatcher.MessageTable raidDispatcherMessagesToAutobots { get; }
	RaidDispatcher.MessageTable raidDispatcherMessagesToDecepticons { get; }
	int extraRedEnergonDropped { get; }
	float chokePoints { get; }
	float skillscoreTolerance { get; }
	bool backFill { get; }
	int minAutobots { get; }
	int minDecepticons { get; }
	bool IsGrantedActivityRewards { get; }
	XPActivityReward[] activityRewards { get; }
	bool IsAchievementsTracked { get; }
	bool hasEnergonPool { get; }
	float totalEnergonPool { get; }
	TextID autobotEnterText { get; }
	TextID decepticonEnterText { get; }
	WelreLia.Music music { get; }
	WelreLia.RandomMusicSet musicRandomSet { get; }
	string audioMixerPreset { get; }
	GameModeObjectiveMusic[] objectiveMusic { get; }
	GameModeLink[] gameModeLinks { get; }
	WelreLia.Bot[] AutobotGuestBots { get; }
	WelreLia.Bot[] DecepticonGuestBots { get; }
	float[] GuestBotReleasePointValues { get; }
	GuestBotRateMultiplierComponent.CapturePointValue[] GuestBotCapturePointValues { get; }
	float GuestBotKillPointsPercentage { get; }
	float PointsPerPlayerKill { get; }
	float PointsPerPlayerKillAssit { get; }
	float PointsPerPlayerDamage { get; }
	float PointsPerPlayerHealing { get; }
	float PointsPerNPCDamage { get; }
	float PointsPerNPCKill { get; }
	float PointsPerNPCKillAssit { get; }
	float PointsPerObjectDamage { get; }
	float PointsPerObjectHealing { get; }
	float PointsPerConstructingObjects { get; }
	float PointsPerDestroyingObjects { get; }
	float PointsPerConstructingExtractor { get; }
	float PointsPerDestroyingExtractor { get; }
	float PointsPerSecondInControlPoint { get; }
	float PointsPerPointCaptured { get; }
	float MajorMedalXPReward { get; }
	float MajorMVPMedalXPReward { get; }
	float MinorMedalXPReward { get; }
	float MinorMedalCap { get; }
	int MajorMedalRelics { get; }
	int MinorMedalRelics { get; }
	int MajorMVPMedalRelics { get; }
	bool IsChampagneMomentsTracked { get; }
	bool IsOverviewMapUsed { get; }
	bool IsInnerBase { get; }
	string CustomLoadingScreen { get; }
	bool AutoCloseLoadingScreen { get; }
}

public enum FounderLevel
{
	NONE,
	BRONZE,
	SILVER,
	GOLD,
	PLATINUM,
}

public struct BonusRewards
{
	public int rewardFWP;
	public int rewardRelics;
}

/// <summary>
/// Values are declared in descending order and step by 8 from 24 down to 0, covering the four byte
/// offsets of a 32-bit value. DECEPTICON_REQUIRED is 0, so it is also the default.
/// </summary>
public enum MatchmakingProgressField
{
	AUTOBOT_CURRENT = 24,
	AUTOBOT_REQUIRED = 16,
	DECEPTICON_CURRENT = 8,
	DECEPTICON_REQUIRED = 0,
}

/// <summary>
/// There is no zero member. Dof34QualitySetting uses 2 for a member of the same name, so a direct
/// cast between the two enums changes its meaning.
/// </summary>
public enum BokehDestination
{
	Background = (1 << 0),
	Foreground = (1 << 1),
	/// <summary>
	/// Background | Foreground is 1 | 2 = 3, so this member has both flag bits set.
	/// </summary>
	BackgroundAndForeground = Background | Foreground,
}

public delegate void Cmlb();

public enum GameModeManagerState
{
	Uninitialised,
	Initialising,
	Initialised,
	Running,
	GameOver,
	ShuttingDown,
}

/// <summary>
/// Constants whose names end in an underscore also end in "/", so they concatenate directly. For
/// example, PackedBundles_ + Full_ + Index_Unity3d gives
/// "Assets/PackedBundles/Full/_Index.unity3d".
/// </summary>
public static class PackedBundlePaths
{
	public const string PackedBundles_ = "Assets/PackedBundles/";
	public const string Full_ = "Full/";
	public const string AssetsOnly_ = "AssetsOnly/";
	public const string Companion_ = "Companion/";
	public const string AggregateAssets_ = "_AggregateAssets/";
	public const string Index = "_Index";
	public const string IndexOfDeletedBundles = "_IndexOfDeletedBundles";
	public const string IndexVersion = "_IndexVersion";
	public const string Index_Asset = "_Index.asset";
	public const string IndexOfDeletedBundles_Asset = "_IndexOfDeletedBundles.asset";
	public const string IndexVersion_Asset = "_IndexVersion.asset";
	public const string IndexVersion_Xml = "_IndexVersion.xml";
	public const string Index_Unity3d = "_Index.unity3d";
}

public enum SendFriendInviteResponse
{
	SUCCESS,
	SERVICE_UNAVAILABLE,
	NOT_ENOUGH_SPACE,
	NAME_INVALID,
	HAS_MATCHING_INVITE,
	ALREADY_A_FRIEND,
	IS_SELF,
	INVITE_CURRENTLY_IN_PROGRESS,
	ON_IGNORE_LIST,
}

public enum HangarTutorialType
{
	Status,
	Tuning,
	Resprays,
	Foundry,
	Store,
	Garage,
	Awards,
	Profile,
	Details,
	Repair,
	bot_A022_video,
	bot_A026_video,
	bot_A025_video,
	bot_A028_video,
	bot_A048_video,
	bot_A023_video,
	/// <summary>
	/// The members before this one number 0 through 15, so 16 to 30 are unnamed. Unknown is 31, the
	/// largest value that fits in 5 bits.
	/// </summary>
	Unknown = 31,
}

/// <summary>
/// These are the modes passed to the EnumDisplay attribute on the flag enums here, for example
/// ProgressStateFlags, Ces, Cuj and ClientEventFlag.
/// </summary>
public enum EnumDisplayMode
{
	ShowHexAndToggle,
	ShowToggleButNotHex,
	HideAndKeepOff,
	HideAndKeepOn,
}

public enum EdgeDetectMode
{
	TriangleDepthNormals,
	RobertsCrossDepthNormals,
	SobelDepth,
	SobelDepthThin,
}

/// <summary>
/// The four endpoint vectors are passed by ref, so the callee can rewrite the portal edges in place
/// as well as return its bool result.
/// </summary>
public delegate bool PortalCheckDelegate(Pathfinding.Cmz graph, Pathfinding.Coz fromNode, Pathfinding.Coz toNode, ref UnityEngine.Vector3 fromLeft, ref UnityEngine.Vector3 fromRight, ref UnityEngine.Vector3 toLeft, ref UnityEngine.Vector3 toRight);

public enum RemoveFriendResponse
{
	SUCCESS,
	NOT_A_FRIEND,
	NAME_NOT_FOUND,
}

public struct ProxyNetworkState
{
	public double timestamp;
	public UnityEngine.Vector3 pos;
	public UnityEngine.Vector3 vel;
	public UnityEngine.Vector3 rot;
	public IKBoneRotations m_LeftArmIKBoneRotations;
	public IKBoneRotations m_RightArmIKBoneRotations;
	public AnimationControlState m_AnimationControlState;
	public float AimXAdjust;
	public float AimYAdjust;
	public float ModuleAimY;
	public uint flags;
	public CloakState m_CloakState;
	public uLink.NetworkViewID m_TargetViewID;
}

public enum AddIgnoreResponse
{
	SUCCESS,
	SERVICE_UNAVAILABLE,
	NOT_ENOUGH_SPACE,
	NAME_INVALID,
	FACTION_INVALID,
	ALREADY_AN_IGNORE,
	IS_SELF,
	IGNORE_CURRENTLY_IN_PROGRESS,
	IS_FRIEND,
	IS_IN_GROUP,
}

public enum QuestDifficulty
{
	Easy,
	Medium,
	Hard,
	/// <summary>
	/// Normal is an alias of Easy with value 0, so a defaulted difficulty reads as both names.
	/// </summary>
	Normal = Easy,
}

public enum RemoveIgnoreResponse
{
	SUCCESS,
	NOT_AN_IGNORE,
	NAME_NOT_FOUND,
}

public enum Cql
{
	Low,
	Normal,
	High,
}

public enum MarketplaceError
{
	ALREADY_MAKING_PURCHASING,
	SHOP_UNAVAILABLE,
	INVALID_POINT_OF_SALE,
	INSUFFICIENT_FUNDS,
	INVALID_SKU,
	INVALID_PRICE,
	SKU_UNAVAILABLE,
	PLAYER_LIMIT_EXCEEDED,
	REGION_LIMIT_EXCEEDED,
	SERVER_ERROR,
	CLIENT_ERROR,
}

public enum Crl
{
	Screen,
	Add,
}

public enum MTXWalletIDType
{
	/// <summary>
	/// Each member carries a lowercase WireName string that differs in case from its uppercase
	/// identifier, so the enum's own name and its wire string are not the same text.
	/// </summary>
	[WireName("account")]
	ACCOUNT,

	[WireName("character")]
	CHARACTER,
}

public enum MatchmakingStatus
{
	NotSet,
	MatchmakingError,
	NotMatchmaking,
	MatchmakingUnreachable,
	RequestedGameMode,
	WaitingInQueue,
	WaitingForPlayers,
	MatchStarting,
	MatchReady,
	JoiningMatch,
	AbortingMatch,
}

public enum Csl
{
	TopLeft,
	TopRight,
	BottomLeft,
	BottomRight,
}

/// <summary>
/// AUTOBOT is 0, so default(GameplayFactionId) is AUTOBOT and not NO_FACTION. Code that needs "no
/// faction" must assign -1 explicitly. Values 2 to 99 are unnamed.
/// </summary>
public enum GameplayFactionId
{
	NO_FACTION = -1,
	AUTOBOT = 0,
	DECEPTICON = 1,
	ATTACKER = 100,
	DEFENDER = 101,
}

public interface IFabricEventManager
{
	Fabric.Cqcb Process(Fabric.Event fabricEvent);
	bool IsActive(UnityEngine.GameObject parentGameObject);
	bool IsDestroyed { get; }
	bool GetEventListeners(string eventName, System.Collections.Generic.List<Fabric.EventListener> listeners);
	bool GetEventListeners(int eventId, System.Collections.Generic.List<Fabric.EventListener> listeners);
}

/// <summary>
/// Flags occupy bits 0 through 9, and 1 &lt;&lt; 10 is the first free bit. No member has value 0.
/// </summary>
[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
public enum Cuj
{
	STATUS = (1 << 0),
	INSTANCE_MANAGER = (1 << 1),
	USER_MANAGER = (1 << 2),
	AUTHENTICATION = (1 << 3),
	DISPLAY_NAME = (1 << 4),
	P2P = (1 << 5),
	POOLING = (1 << 6),
	NODE_ALLOCATION = (1 << 7),
	INSTANCE = (1 << 8),
	PRESENCE = (1 << 9),
}

/// <summary>
/// Every member is get-only, so implementers supply ruleset settings that callers can only read.
/// </summary>
public interface IGameModeRuleset
{
	string name { get; }
	WelreLia.GameModeRulesetId rulesetId { get; }
	bool hasTimeLimit { get; }
	float RespawnTime { get; }
	bool isFactionSpecific { get; }
	bool isGameOverOnNoOpponents { get; }
	bool isSpecificFactionAttacking { get; }
	bool hasLimitedLives { get; }
	bool hasInventory { get; }
	bool hasObjectives { get; }
	bool canHavePublicMissions { get; }
	bool hasRespawnTicketTriggers { get; }
	bool hasScoreTarget { get; }
	bool hasDifficulty { get; }
	bool hasCapturePoints { get; }
	bool hasTutorial { get; }
	ScorebarPrefabType scorebarPrefabType { get; }
	FanfareMode fanfareMode { get; }
	bool imbalancedTeams { get; }
	bool IsImbalancedTeamsBuffed { get; }
	bool IsAbandonmentPenalized { get; }
	bool IsPlayersRequiredToWaitForEvenTeams { get; }
	bool hasRewards { get; }
	MatchmakingType matchmakingType { get; }
	bool canCompetitiveMatchmakeFrom { get; }
	bool backFill { get; }
	bool consumeGuestItems { get; }
	bool hasEnergonPool { get; }
	bool hasRedEnergon { get; }
	string[] requiredAudioBundles { get; }
	TextID gameOverMessage { get; }
	int gameOverDelay { get; }
	bool IsGuestBotReturnedWhenTimeExpires { get; }
	bool forcePlayersFromSpawn { get; }
	bool ignoreEquipmentDisabledInSpawn { get; }
	bool influenceSkillScore { get; }
	bool hasStatsCollection { get; }
	bool hasLeaderboards { get; }
	bool hasFactionDynamicLighting { get; }
	int KickUserWarningSeconds { get; }
	bool KickUserDisconnectAFK { get; }
	bool ShowPauseMenuExitMapButton { get; }
	bool LeaveGroupOnPauseMenuExit { get; }
	bool shouldAutoQueue { get; }
	TextID modeDesc { get; }
	TextID modeTypeText { get; }
	TextID RulesetNameTextId { get; }
	TextID CustomAutobotPresenceTextId { get; }
	TextID CustomDecepticonPresenceTextId { get; }
	string groundbridgeIcon { get; }
	bool canUseBaseRecall { get; }
	bool showTeamView { get; }
	bool ShowCombatTooltipsOnSpawn { get; }
	int ServerCostPerPlayer { get; }
	GameModeResultScreenColumn columnData { get; }
	bool UseCameraInterestPoints { get; }
}

public enum Axis
{
	XAxis,
	YAxis,
	ZAxis,
}

public enum GameModeTier
{
	/// <summary>
	/// Invalid is -1. Counting upward from it, One is 0, Two is 1, Three is 2 and Complete is 3, so
	/// default(GameModeTier) is One and not Invalid.
	/// </summary>
	Invalid = -1,
	One,
	Two,
	Three,
	Complete,
}

/// <summary>
/// With no access modifier, this enum is internal and visible only inside its own assembly.
/// </summary>
enum Cvo
{
	Small,
	Medium,
	Large,
}

public enum Cvy
{
	None,
	Normal,
	Heavy,
	InGame,
	OnlyErrors,
}

public enum EnergonType
{
	Blue,
	Red,
	BlueMainStore,
}

public enum PlayStyle
{
	None,
	PvE,
	PvP,
}

/// <summary>
/// The underlying type is byte. The 22 members run from 0 to 21, well inside the 0 to 255 range, so
/// each action id fits in one byte.
/// </summary>
public enum NPCActionId : byte
{
	Attack,
	AttackEnd,
	React,
	Jump,
	JumpEnd,
	Die,
	Spawn,
	Despawn,
	Alerted,
	AlertedQuick,
	AlertedCancel,
	Evade,
	Idle,
	IdleExtra,
	Knockback,
	KnockbackEnd,
	KnockedDown,
	KnockedDownEnd,
	Stunned,
	StunnedEnd,
	CriticalDamagedStart,
	CriticalDamagedEnd,
}

public enum Cwq
{
	NoSurface,
	Grass,
	Rock,
	Asphalt,
	Mud,
	Concrete,
	Metal,
	Wood,
	Water,
	Sand,
	Snow,
	Rubble,
	Vehicle,
	Dirt,
	Gravel,
	LightMetal,
	Cobbles,
}

public static class AssetPaths
{
	/// <summary>
	/// Like the PackedBundlePaths constants, this one ends in "/", so a relative asset path can be
	/// appended to it directly.
	/// </summary>
	public const string Assets_SharedServerClient_ = "Assets/SharedWithServer/";
}


public enum Heuristic
{
	Manhattan,
	DiagonalManhattan,
	Euclidean,
	/// <summary>
	/// None is declared last with value 3, so default(Heuristic) is Manhattan rather than None.
	/// </summary>
	None,
}

public interface IEnergonStore
{
	EnergonType GetEnergonType();
	bool IsEnergonStoreFull();
	int GetCurrentEnergon();
	bool CanSpend(int amount);
}

public enum ScorebarPrefabType
{
	None,
	Defence,
	DefenceV2,
	EnergonQuest,
	KOTH,
	TDM,
	CTF,
	TAS,
	FreeRoam,
	Tutorial,
}

public enum EnemyType
{
	Grunt01,
	Screamer01,
	Hulk01,
	King,
	EQ_boss1,
	EQ_boss2,
	EQ_boss3,
	EQ_miniboss1,
	EQ_miniboss2,
	EQ_grunt1,
	EQ_grunt2,
	EQ_grunt3,
	EQ_screamer1,
	EQ_hulk1,
	/// <summary>
	/// Max is 14, the number of members declared before it (Grunt01 is 0 through EQ_hulk1 at 13).
	/// It stays equal to that count only if new members are added before it.
	/// </summary>
	Max,
}

public enum GraphDebugMode
{
	Areas,
	G,
	H,
	F,
	Penalty,
	Tags,
}

/// <summary>
/// The arrays are reference fields, so copying this struct copies the references. Both copies then
/// share and modify the same verts and rverts arrays.
/// </summary>
public struct VoxelContour
{
	public int nverts;
	public int[] verts;
	public int[] rverts;
	public int reg;
	public int area;
}

public enum MusicTransitionState
{
	Idle,
	FromComponent,
	Transition,
	ToComponent,
}

[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
public enum ClientEventFlag
{
	/// <summary>
	/// Flags are grouped by bit range: 0–1, 8–10, 16–18 and 29–31. The bits between those groups
	/// are unused.
	/// </summary>
	ClientState_LOADING_GAME_MODE = (1 << 0),
	ClientState_IN_GAME = (1 << 1),
	Player_Deployed = (1 << 8),
	UISocialRightLoaded = (1 << 9),
	UIPlayerWaiting = (1 << 10),
	PlayerStatus_Ready = (1 << 16),
	PlayerStatus_FullyLoaded = (1 << 17),
	PlayerStatus_Playing = (1 << 18),
	Transfer_Connecting = (1 << 29),
	Transfer_Started = (1 << 30),
	/// <summary>
	/// 1 &lt;&lt; 31 is the sign bit of the int, so Transfer_Finished is negative (-2147483648). A
	/// test such as value &gt; 0 fails whenever this flag is set.
	/// </summary>
	Transfer_Finished = (1 << 31),
}

/// <summary>
/// With no access modifier, this interface is internal to its assembly.
/// </summary>
interface Cyl
{
	void Preloadable_Preload(bool immediate);
	void Preloabable_Unload();
}

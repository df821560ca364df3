// Global aliases for names the files use for a class declared under another name (twins). Each line is
// moved into the file that declares its target (so it is in the build exactly when the target is); lines
// whose target is a stand-in in stubs/ stay here.
// One name a line for a class the files use under another name (see README: "Twins").

// The one event bus (Creb), which the files reach under these names as well.
global using EventDispatcher = Creb;
global using EventDispatch = Creb;
global using TUUIEventDispatcher = Creb;
global using EventCenterTFUMOD = Creb;
global using GameEventDispatcher = Creb;
global using BaseEventManager = Creb;
global using TUEventManager = Creb;
global using EventMgr = Creb;
global using EventService = Creb;
global using EventBroker = Creb;
global using UUIEventHandler = Creb;
global using UIEventDispatcher = Creb;
global using ClientMain = Creb;
global using ScorebarEventProxy = Creb;
global using GameAlertManager = Creb;
global using Events = Creb;
global using TUEvent = Creb;
// The UI data store (TUUIDataStore), under these names as well.
global using UIDataStore = TUUIDataStore;
global using TUUIDatastoreManager = TUUIDataStore;
global using UIPropertyStore = TUUIDataStore;
global using TUUIControlSettings = TUUIDataStore;
global using UIDataset = TUUIDataStore;
global using BlackboardClient = TUUIDataStore;
global using TUUIDataModel = TUUIDataStore;
global using UIDataBinder = TUUIDataStore;
global using TUUIController = TUUIDataStore;
// Game modes: the asset class is GameModeImpl.
global using GameMode = GameModeImpl;
// Homing data: sent over the wire, and resolved on the client.
global using RPCHomingInfo = ProjectileTargetData;
global using HomingInfo = ProjectileTargetListenerData;
// Friend and ignore list answers.
global using RemoveFriendResponse = Cns;
global using RemoveIgnoreResponse = Cps;
global using Cfb = MatchmakingPanel;
global using Chkb = DefenceSelection;
global using TUUISelectorSelection = DefenceSelection;
global using GroundBridgeNode = GameModeImpl;
global using RuleSet = Cun;
global using Cdd = FactionCounts;
global using QueueTimeList = FactionCounts;
global using Cic = QueueStatus;
global using Ckc = MatchmakingSettings;
global using Css = MarketplaceCallback;
global using MarketplaceError = Cqs;
global using MatchmakingConstants = WaitingTimes;
global using AudioEventName = Cul;
global using AudioEvent = Cul;
global using BotLevellingData = Game.Progression.LevellingData.LevellingBotProgressionInfo;
global using CommanderLevellingData = Game.Progression.LevellingData.LevellingCommanderProgressionInfo;
global using CommanderProgressionSessionInfo = Game.Progression.Session.ProgressionSessionInfo;
global using ProgressionDataOwner = Game.Progression.ProgressionOwner;
global using Caq = Game.Progression.ProgressionOwner;
global using Chn = DamageOverrideChain;
global using ClockTimeStamp = Ctkb;
global using EBotRigType = Cem;
global using IGameModeRuleset = Cun;
global using FanfareMode = Ckn;
global using ScorebarPrefabType = Cxn;
global using IGameMode = Cln;
global using PlayStyle = Cwn;
global using IItemData = Cko;
global using Kick = NetworkKick;
global using KickUtility = NetworkKick;
global using AfkDetection = NetworkKick;
global using GameModeContext = Cln;
global using GameModeDescriptor = Cln;
global using GameModeSettingsJson = Cln;
global using GameModeLoadInfo = GameModeImpl;
global using GameModeManagerState = Cmo;
global using GameModeState = Cmo;
// What OnDeath, OnEnabled and OnDisabled are sent with: the health data (Cum).
global using DeathData = Cum;
global using DamageInfo = Cum;
global using ReplicatedDeathMessage = Cum;
global using Pawn = Cum;
// Toast popups: the payload base and the relic reward toast.
global using ToastPopUpData = Assets.Scripts.Game.Events.Systems.Cfhb;
global using ToastPopUpRelicRewardData = Assets.Scripts.Game.Events.Systems.Cxhb;
global using CBEventToast = TUEventGroupInviteToastPopUp;
global using Global = Cln;
global using DisplayNameValidator = PlayerDisplayName;
global using Target = TargetableObject;
global using Player = Cum;
global using UiTargetInfo = UITargetInfo;
global using SurfaceType = Type_SoundInfo;
global using TerrainSurfaceType = Type_SoundInfo;
global using TerrainType = GroundDefinition.TerrainType;
// Chat: the friend and ignore requests from the chat's menus, the prompt events, and the system
// line's audience.
global using AddFriendRequestEvent = AddFriendEvent;
global using IgnorePlayerRequestEvent = AddIgnoreEvent;
global using CBEventCancelToast = Assets.Scripts.Game.Events.Systems.Cnhb;
global using ChatPromptEvent = Assets.Scripts.Game.Events.Systems.Cnhb;
global using ChatChannel = SysMsgType;
global using ChatTarget = SysMsgType;
global using ChatAccess = IGameUI;

/*
 * Holds one game mode ruleset's settings as a Unity asset: the public fields are what the
 * inspector and serialization store, and the properties pass straight through to them to implement
 * IGameModeRuleset. No property validates, clamps or derives anything; every getter returns its
 * field and every setter stores the value as given, so any range rules must be kept by whoever
 * edits the asset or calls the setters. The scorebar prefab type and the fanfare mode have getters
 * only. The ruleset's name is the asset's own name, which GameModeSpecificObjects matches rulesets
 * against.
 */
using System;
using UnityEngine;

[Serializable]
public class GameModeRulesetImpl : ScriptableObject, IGameModeRuleset
{
    /// <summary>
    /// Identifier of the ruleset, kept apart from the asset name that IGameModeRuleset.name
    /// exposes; nothing here ties the two together, so they can disagree.
    /// </summary>
    public WelreLia.GameModeRulesetId _rulesetId;
    /// <summary>
    /// Starts at 10 on a newly created asset; a saved asset keeps whatever value was serialized.
    /// Zero or negative values pass through RespawnTime unchanged.
    /// </summary>
    public float _respawnTime = 10f;
    /// <summary>
    /// The flags from here on default to false unless given an initializer, and nothing in this
    /// class checks them against each other, so combinations such as limited lives without respawn
    /// ticket triggers are accepted as set.
    /// </summary>
    public bool _hasTimeLimit;
    public bool _isFactionSpecific;
    public bool _isGameOverOnNoOpponents;
    public bool _hasLimitedLives;
    public bool _hasInventory;
    public bool _isSpecificFactionAttacking;
    public bool _hasCapturePoints;
    /// <summary>
    /// Has only a getter below, so through the property it is read-only; it can still be changed in
    /// the inspector or through this public field.
    /// </summary>
    public ScorebarPrefabType _scorebarPrefabType;
    /// <summary>
    /// Read-only through its property for the same reason as the scorebar type.
    /// </summary>
    public FanfareMode _fanfareMode;
    public bool _hasEnergonPool;
    public bool _hasRedEnergon;
    public bool _hasObjectives;
    public bool _canHavePublicMissions;
    public bool _hasRespawnTicketTriggers;
    public bool _hasScoreTarget;
    public bool _hasDifficulty;
    public bool _imbalancedTeams;
    public bool _isImbalancedTeamsBuffed;
    /// <summary>
    /// One of the few flags that starts true on a new asset.
    /// </summary>
    public bool _isPlayersRequiredToWaitForEvenTeams = true;
    public bool _isAbandonmentPenalized;
    public bool _hasRewards;
    public MatchmakingType _matchmakingType;
    public bool _canCompetitiveMatchmakeFrom;
    public bool _backFill;
    /// <summary>
    /// Handed out by reference through requiredAudioBundles, so editing its elements through the
    /// property edits this asset's list.
    /// </summary>
    public string[] _requiredAudioBundles;
    public TextID _gameOverMessage;
    /// <summary>
    /// Plain integer with no unit or range enforced by this class.
    /// </summary>
    public int _gameOverDelay;
    public bool _hasTutorial;
    public bool _consumeGuestItems;
    /// <summary>
    /// Unlike its neighbours this field has no underscore prefix; IsGuestBotReturnedWhenTimeExpires
    /// reads and writes it. Unity serializes fields by name, so renaming it would leave existing
    /// assets' saved values unread.
    /// </summary>
    public bool isGuestBotReturnedWhenTimeExpires;
    public bool _forcePlayersFromSpawn;
    public bool _ignoreEquipmentDisabledInSpawn;
    public bool _influenceSkillScore;
    public bool _hasStatsCollection;
    public bool _hasLeaderboards;
    public bool _hasFactionDynamicLighting;
    public bool _shouldAutoQueue;
    /// <summary>
    /// No lower bound is applied, so zero or negative counts reach callers as stored.
    /// </summary>
    public int _KickUserWarningSeconds;
    public bool _KickUserDisconnectAFK;
    public bool _ShowPauseMenuExitMapButton;
    public bool _LeaveGroupOnPauseMenuExit;
    public TextID _modeDesc;
    public TextID _modeTypeText;
    public TextID _rulesetNameTextId;
    public TextID _customAutobotPresenceTextId;
    public TextID _customDecepticonPresenceTextId;
    public string _groundbridgeIcon;
    /// <summary>
    /// Starts true on a new asset.
    /// </summary>
    public bool _canUseBaseRecall = true;
    public bool _showTeamView;
    /// <summary>
    /// Starts at 1 on a new asset and is exposed as ServerCostPerPlayer; it is never multiplied by
    /// a player count here. Like the two fields below, its name has no underscore, so renaming it
    /// carries the same serialization risk.
    /// </summary>
    public int serverCostPerPlayer = 1;
    public GameModeResultScreenColumn _columnData;
    /// <summary>
    /// This and useCameraInterestPoints both start true on a new asset.
    /// </summary>
    public bool showCombatTooltipsOnSpawn = true;
    public bool useCameraInterestPoints = true;

    /// <summary>
    /// Read-write pass-through; a setter call changes the asset object itself, so every holder of
    /// this ruleset sees the new value.
    /// </summary>
    public WelreLia.GameModeRulesetId rulesetId
    {
        get => this._rulesetId;
        set => this._rulesetId = value;
    }

    public bool hasTimeLimit
    {
        get => this._hasTimeLimit;
        set => this._hasTimeLimit = value;
    }

    /// <summary>
    /// Stores any float as given, including zero or negative respawn times.
    /// </summary>
    public float RespawnTime
    {
        get => this._respawnTime;
        set => this._respawnTime = value;
    }

    public bool isFactionSpecific
    {
        get => this._isFactionSpecific;
        set => this._isFactionSpecific = value;
    }

    public bool isGameOverOnNoOpponents
    {
        get => this._isGameOverOnNoOpponents;
        set => this._isGameOverOnNoOpponents = value;
    }

    public bool hasLimitedLives
    {
        get => this._hasLimitedLives;
        set => this._hasLimitedLives = value;
    }

    public bool hasInventory
    {
        get => this._hasInventory;
        set => this._hasInventory = value;
    }

    public bool isSpecificFactionAttacking
    {
        get => this._isSpecificFactionAttacking;
        set => this._isSpecificFactionAttacking = value;
    }

    public bool hasCapturePoints
    {
        get => this._hasCapturePoints;
        set => this._hasCapturePoints = value;
    }

    /// <summary>
    /// Getter only, so the interface cannot declare a setter for it either, or this class would not
    /// satisfy IGameModeRuleset.
    /// </summary>
    public ScorebarPrefabType scorebarPrefabType => this._scorebarPrefabType;

    public FanfareMode fanfareMode => this._fanfareMode;

    public bool hasEnergonPool
    {
        get => this._hasEnergonPool;
        set => this._hasEnergonPool = value;
    }

    public bool hasRedEnergon
    {
        get => this._hasRedEnergon;
        set => this._hasRedEnergon = value;
    }

    public bool hasObjectives
    {
        get => this._hasObjectives;
        set => this._hasObjectives = value;
    }

    public bool canHavePublicMissions
    {
        get => this._canHavePublicMissions;
        set => this._canHavePublicMissions = value;
    }

    public bool hasRespawnTicketTriggers
    {
        get => this._hasRespawnTicketTriggers;
        set => this._hasRespawnTicketTriggers = value;
    }

    public bool hasScoreTarget
    {
        get => this._hasScoreTarget;
        set => this._hasScoreTarget = value;
    }

    public bool hasDifficulty
    {
        get => this._hasDifficulty;
        set => this._hasDifficulty = value;
    }

    public bool imbalancedTeams
    {
        get => this._imbalancedTeams;
        set => this._imbalancedTeams = value;
    }

    public bool IsImbalancedTeamsBuffed
    {
        get => this._isImbalancedTeamsBuffed;
        set => this._isImbalancedTeamsBuffed = value;
    }

    public bool IsPlayersRequiredToWaitForEvenTeams
    {
        get => this._isPlayersRequiredToWaitForEvenTeams;
        set => this._isPlayersRequiredToWaitForEvenTeams = value;
    }

    public bool IsAbandonmentPenalized
    {
        get => this._isAbandonmentPenalized;
        set => this._isAbandonmentPenalized = value;
    }

    public bool hasRewards
    {
        get => this._hasRewards;
        set => this._hasRewards = value;
    }

    public MatchmakingType matchmakingType
    {
        get => this._matchmakingType;
        set => this._matchmakingType = value;
    }

    public bool canCompetitiveMatchmakeFrom
    {
        get => this._canCompetitiveMatchmakeFrom;
        set => this._canCompetitiveMatchmakeFrom = value;
    }

    public bool backFill
    {
        get => this._backFill;
        set => this._backFill = value;
    }

    /// <summary>
    /// Returns the stored array itself, not a copy, and the setter replaces it with the caller's
    /// array without copying.
    /// </summary>
    public string[] requiredAudioBundles
    {
        get => this._requiredAudioBundles;
        set => this._requiredAudioBundles = value;
    }

    public TextID gameOverMessage
    {
        get => this._gameOverMessage;
        set => this._gameOverMessage = value;
    }

    public int gameOverDelay
    {
        get => this._gameOverDelay;
        set => this._gameOverDelay = value;
    }

    public bool hasTutorial
    {
        get => this._hasTutorial;
        set => this._hasTutorial = value;
    }

    public bool consumeGuestItems
    {
        get => this._consumeGuestItems;
        set => this._consumeGuestItems = value;
    }

    /// <summary>
    /// Capitalised wrapper over the non-prefixed field isGuestBotReturnedWhenTimeExpires.
    /// </summary>
    public bool IsGuestBotReturnedWhenTimeExpires
    {
        get => this.isGuestBotReturnedWhenTimeExpires;
        set => this.isGuestBotReturnedWhenTimeExpires = value;
    }

    public bool forcePlayersFromSpawn
    {
        get => this._forcePlayersFromSpawn;
        set => this._forcePlayersFromSpawn = value;
    }

    public bool ignoreEquipmentDisabledInSpawn
    {
        get => this._ignoreEquipmentDisabledInSpawn;
        set => this._ignoreEquipmentDisabledInSpawn = value;
    }

    public bool influenceSkillScore
    {
        get => this._influenceSkillScore;
        set => this._influenceSkillScore = value;
    }

    public bool hasStatsCollection
    {
        get => this._hasStatsCollection;
        set => this._hasStatsCollection = value;
    }

    public bool hasLeaderboards
    {
        get => this._hasLeaderboards;
        set => this._hasLeaderboards = value;
    }

    public bool hasFactionDynamicLighting
    {
        get => this._hasFactionDynamicLighting;
        set => this._hasFactionDynamicLighting = value;
    }

    public bool shouldAutoQueue
    {
        get => this._shouldAutoQueue;
        set => this._shouldAutoQueue = value;
    }

    /// <summary>
    /// No clamping, so the warning period is whatever integer was stored.
    /// </summary>
    public int KickUserWarningSeconds
    {
        get => this._KickUserWarningSeconds;
        set => this._KickUserWarningSeconds = value;
    }

    public bool KickUserDisconnectAFK
    {
        get => this._KickUserDisconnectAFK;
        set => this._KickUserDisconnectAFK = value;
    }

    public bool ShowPauseMenuExitMapButton
    {
        get => this._ShowPauseMenuExitMapButton;
        set => this._ShowPauseMenuExitMapButton = value;
    }

    public bool LeaveGroupOnPauseMenuExit
    {
        get => this._LeaveGroupOnPauseMenuExit;
        set => this._LeaveGroupOnPauseMenuExit = value;
    }

    public TextID modeDesc
    {
        get => this._modeDesc;
        set => this._modeDesc = value;
    }

    public TextID modeTypeText
    {
        get => this._modeTypeText;
        set => this._modeTypeText = value;
    }

    public TextID RulesetNameTextId
    {
        get => this._rulesetNameTextId;
        set => this._rulesetNameTextId = value;
    }

    public TextID CustomAutobotPresenceTextId
    {
        get => this._customAutobotPresenceTextId;
        set => this._customAutobotPresenceTextId = value;
    }

    public TextID CustomDecepticonPresenceTextId
    {
        get => this._customDecepticonPresenceTextId;
        set => this._customDecepticonPresenceTextId = value;
    }

    public string groundbridgeIcon
    {
        get => this._groundbridgeIcon;
        set => this._groundbridgeIcon = value;
    }

    public bool canUseBaseRecall
    {
        get => this._canUseBaseRecall;
        set => this._canUseBaseRecall = value;
    }

    public bool showTeamView
    {
        get => this._showTeamView;
        set => this._showTeamView = value;
    }

    /// <summary>
    /// Wraps the non-prefixed field serverCostPerPlayer, default 1.
    /// </summary>
    public int ServerCostPerPlayer
    {
        get => this.serverCostPerPlayer;
        set => this.serverCostPerPlayer = value;
    }

    public GameModeResultScreenColumn columnData
    {
        get => this._columnData;
        set => this._columnData = value;
    }

    public bool ShowCombatTooltipsOnSpawn
    {
        get => this.showCombatTooltipsOnSpawn;
        set => this.showCombatTooltipsOnSpawn = value;
    }

    public bool UseCameraInterestPoints
    {
        get => this.useCameraInterestPoints;
        set => this.useCameraInterestPoints = value;
    }

    /// <summary>
    /// Explicit interface implementation returning UnityEngine.Object.name, the asset's name;
    /// renaming the asset therefore changes what GameModeSpecificObjects.Contains compares against.
    /// </summary>
    string IGameModeRuleset.name => this.name;
}

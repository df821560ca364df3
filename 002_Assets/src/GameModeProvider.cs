using System;
using System.Collections.Generic;
using System.Linq;
using WelreLia;
using UnityEngine;

/// <summary>
/// A singleton type class to load and provide game modes.
/// </summary>
public class GameModeProvider :RegistrySingleton<GameModeProvider>
{
    /// <summary>
    /// All queries check this flag and return null or false until LoadGameModes has finished.
    /// </summary>
    protected bool isAssetsLoaded;
    protected IGameMode entryPointGameMode;
    protected Dictionary<Faction, IGameMode> defaultFactionGameModes;
    protected Dictionary<Faction, IGameMode> defaultFactionTutorialGameModes;
    protected List<IGameMode> gameModes;
    /// <summary>
    /// Never filled here; availability checks report an error and return false until something else
    /// sets it.
    /// </summary>
    protected List<IGameMode> availableGameModes;

    protected List<GameModeRulesetId> gameModeRulesetIds;
    protected List<MapId> mapIds;

    /// <summary>
    /// Both Awake and OnCreateInstance can start loading; the flag keeps a second call from
    /// reloading.
    /// </summary>
    void Awake()
    {
        if (!isAssetsLoaded)
        {
            LoadGameModes();
        }
    }

    protected override void OnCreateInstance()
    {
        if (!isAssetsLoaded)
        {
            LoadGameModes();
        }
    }

    /// <summary>
    /// Clears every cached list so a failed reload leaves the provider marked not loaded.
    /// </summary>
    protected void Cleanup()
    {
        if (isAssetsLoaded)
        {
            entryPointGameMode = null;
            defaultFactionGameModes = null;
            defaultFactionTutorialGameModes = null;
            gameModes = null;
            availableGameModes = null;
            gameModeRulesetIds = null;
            mapIds = null;
        }

        isAssetsLoaded = false;
    }

    protected void LoadGameModes()
    {
        // Cleanup comes first, so a missing table leaves the provider unloaded rather than serving
        // stale data.
        Cleanup();

        var gameModeTable = Resources.Load("GameModeTable", typeof(GameModeTable)) as GameModeTable;

        if (gameModeTable == null)
        {
            Logging.Logger.Error(GameLog.GAME_MODE, "Unable to load GameModeTable configuration prefab.");
            return;
        }

        // Missing entries are logged but loading goes on, and the matching lookups later return
        // null.
        if (gameModeTable.entryPointGameMode != null)
            this.entryPointGameMode = gameModeTable.entryPointGameMode;
        else
            Logging.Logger.Error(GameLog.GAME_MODE, "Unable to load a entry point game mode from GameModeTable.");

        this.defaultFactionGameModes = new Dictionary<Faction, IGameMode>();

        if (gameModeTable.autobotDefaultGameMode != null)
            this.defaultFactionGameModes.Add(Faction.AUTOBOT, gameModeTable.autobotDefaultGameMode);
        else
            Logging.Logger.Error(GameLog.GAME_MODE, "Unable to load Autobot's default game mode from GameModeTable configuration prefab.");

        if (gameModeTable.decepticonDefaultGameMode != null)
            this.defaultFactionGameModes.Add(Faction.DECEPTICON, gameModeTable.decepticonDefaultGameMode);
        else
            Logging.Logger.Error(GameLog.GAME_MODE, "Unable to load Decepticon's default game mode from GameModeTable configuration prefab.");

        this.defaultFactionTutorialGameModes = new Dictionary<Faction, IGameMode>();

        if (gameModeTable.autobotDefaultTutorialGameMode != null)
            this.defaultFactionTutorialGameModes.Add(Faction.AUTOBOT, gameModeTable.autobotDefaultTutorialGameMode);
        else
            Logging.Logger.Error(GameLog.GAME_MODE, "Unable to load Autobot's default tutorial game mode from GameModeTable configuration prefab.");

        if (gameModeTable.decepticonDefaultTutorialGameMode != null)
            this.defaultFactionTutorialGameModes.Add(Faction.DECEPTICON, gameModeTable.decepticonDefaultTutorialGameMode);
        else
            Logging.Logger.Error(GameLog.GAME_MODE, "Unable to load Decepticon's default tutorial game mode from GameModeTable configuration prefab.");

        List<GameModeImpl> unmodifiedGameModeList = new List<GameModeImpl>();

        if (gameModeTable.GameModes != null)
            unmodifiedGameModeList.AddRange(gameModeTable.GameModes);
        else
            Logging.Logger.Error(GameLog.GAME_MODE, "Game modes list is null in GameModeTable configuration prefab.");

        List<GameModeImpl> modifiedGameModeVariations = new List<GameModeImpl>();

        foreach (var gameMode in unmodifiedGameModeList)
        {
            if (gameMode.AvailableModifications != null)
            {
                // Removes null modifications in place before variants are generated from this
                // asset.
                gameMode.AvailableModifications.RemoveAll(a => a == null);
                modifiedGameModeVariations.AddRange(gameMode.GetModifiedGameModeVariations());
            }
        }

        gameModes = new List<IGameMode>();
        gameModes.AddRange(unmodifiedGameModeList.Cast<IGameMode>());
        gameModes.AddRange(modifiedGameModeVariations.Cast<IGameMode>());
        // Base modes and variants are kept together in one list sorted by name, so by-name lookups
        // return the first match in that order.
        gameModes = gameModes.OrderBy(a => a.name).ToList();

        // Modes with no ruleset or map are skipped here, and the ruleset and map queries below
        // skip them as well.
        gameModeRulesetIds = gameModes.Where(a => a.gameModeTemplateRuleset != null).Select(a => a.gameModeTemplateRuleset.rulesetId).Distinct().ToList();
        mapIds = gameModes.Where(a => a.map != null).Select(a => a.map.mapId).Distinct().ToList();

        // Set only after every list is built, so a partial load never counts as loaded.
        isAssetsLoaded = true;
        
        Logging.Logger.Info(GameLog.GAME_MODE, "GameModeProvider has been successfully loaded.");
    }

    /// <summary>
    /// Is assets loaded.
    /// </summary>
    public bool IsLoaded()
    {
        return isAssetsLoaded;
    }

    /// <summary>
    /// Gets the entry point <see cref="GameModeImpl"/>.
    /// </summary>
    public IGameMode GetEntryPointGameMode()
    {
        if (CheckProviderNotLoadedAndReportError())
            return null;

        return entryPointGameMode;
    }

    /// <summary>
    /// Gets the default faction <see cref="GameModeImpl"/>.
    /// </summary>
    public IGameMode GetFactionDefaultGameMode(Faction faction)
    {
        if (CheckProviderNotLoadedAndReportError())
            return null;

        IGameMode gameMode;
        if (defaultFactionGameModes.TryGetValue(faction, out gameMode))
            return gameMode;
        else
            return null;
    }

    /// <summary>
    /// Gets the default faction tutorial <see cref="GameModeImpl"/>.
    /// </summary>
    public IGameMode GetFactionDefaultTutorialGameMode(Faction faction)
    {
        if (CheckProviderNotLoadedAndReportError())
            return null;

        IGameMode gameMode;
        if (defaultFactionTutorialGameModes.TryGetValue(faction, out gameMode))
            return gameMode;
        else
            return null;
    }

    /// <summary>
    /// Gets the <see cref="GameModeImpl"/> with the given <see cref="WelreLia.GameModeId"/>.
    /// </summary>
    public IGameMode GetGameMode(GameModeId uid)
    {
        if (CheckProviderNotLoadedAndReportError())
            return null;

        return gameModes.FirstOrDefault(m => m.GameModeId == uid);
    }

    /// <summary>
    /// Gets the <see cref="GameModeImpl"/> with the given name.
    /// </summary>
    public IGameMode GetGameMode(String name)
    {
        if (CheckProviderNotLoadedAndReportError())
            return null;

        return gameModes.FirstOrDefault(m => m.name == name);
    }

    /// <summary>
    /// Get first game mode which satisfies the specified <see cref="GameModeQuery"/> query.
    /// </summary>
    /// <param name="query"></param>
    /// <returns>Returns first game mode which satisfies the query, otherwise returns first game mode in the list.</returns>
    public IGameMode GetGameMode(GameModeQuery query)
    {
        // A null query returns the first mode; if the provider is not loaded this throws on the
        // null list.
        var queryableGameModes = GetGameModes();
        if (query == null)
            return queryableGameModes.FirstOrDefault();

        return query.Query(queryableGameModes).FirstOrDefault();
    }

    /// <summary>
    /// Gets all available game modes.
    /// </summary>
    public List<IGameMode> GetGameModes()
    {
        if (CheckProviderNotLoadedAndReportError())
            return null;

        // Returns the cached list itself, so changes by callers affect every later lookup.
        return gameModes;
    }

    /// <summary>
    /// Gets <see cref="GameModeImpl"/>'s by their names.
    /// </summary>
    public List<IGameMode> GetGameModes(IEnumerable<String> names)
    {
        if (CheckProviderNotLoadedAndReportError())
            return null;

        return gameModes.Where(m => names.Contains(m.name)).ToList();
    }

    /// <summary>
    /// Get all queryable game modes which satisfies the specified <see cref="GameModeQuery"/> query by game mode name.
    /// </summary>
    /// <param name="names"></param>
    /// <param name="query"></param>
    /// <returns></returns>
    public List<IGameMode> GetGameModes(IEnumerable<String> names, GameModeQuery query)
    {
        if (CheckProviderNotLoadedAndReportError())
            return null;

        // This local hides the field and holds only the name-filtered list.
        var gameModes = GetGameModes(names);
        if (query == null)
            return gameModes;

        return query.Query(gameModes);
    }

    /// <summary>
    /// Get all queryable game modes.
    /// </summary>
    /// <param name="query"></param>
    /// <returns></returns>
    public List<IGameMode> GetGameModes(GameModeQuery query)
    {
        var queryableGameModes = GetGameModes();
        if (query == null)
            return queryableGameModes;

        return query.Query(queryableGameModes);
    }

    /// <summary>
    /// Gets <see cref="GameModeImpl"/>'s by their <see cref="GameModeRulesetTemplate"/> <see cref="IGameModeRuleset"/>.
    /// </summary>
    public List<IGameMode> GetGameModesWithRuleSet(GameModeRulesetId uid)
    {
        if (CheckProviderNotLoadedAndReportError())
            return null;
        
        return gameModes.Where(m => m.gameModeTemplateRuleset != null && m.gameModeTemplateRuleset.rulesetId == uid).ToList();
    }

    /// <summary>
    /// Get all queryable game modes with the specified <see cref="IGameModeRuleset"/> which satisfy the specified <see cref="GameModeQuery"/> query.
    /// </summary>
    public List<IGameMode> GetGameModesWithRuleSet(GameModeRulesetId uid, GameModeQuery query)
    {
        var gameModes = GetGameModesWithRuleSet(uid);
        if (query == null)
            return gameModes;

        return query.Query(gameModes);
    }

    /// <summary>
    /// Gets <see cref="GameModeImpl"/>'s by their <see cref="GameModeRulesetTemplate"/> <see cref="IGameModeRuleset"/>.
    /// </summary>
    public List<IGameMode> GetGameModesWithRuleSets(IEnumerable<GameModeRulesetId> uids)
    {
        if (CheckProviderNotLoadedAndReportError())
            return null;

        return gameModes.Where(m => m.gameModeTemplateRuleset != null && uids.Contains(m.gameModeTemplateRuleset.rulesetId)).ToList();
    }

    /// <summary>
    /// Get ruleset by id.
    /// </summary>
    /// <param name="uid">The ruleset id</param>
    /// <returns></returns>
    public IGameModeRuleset GetRuleSetById(GameModeRulesetId uid)
    {
        if (CheckProviderNotLoadedAndReportError())
            return null;

        // Takes the ruleset from the first mode using that id; all modes sharing an id are taken
        // to share one ruleset.
        var gameMode = gameModes.Where(m => m.gameModeTemplateRuleset != null && uid.Equals(m.gameModeTemplateRuleset.rulesetId)).FirstOrDefault();
        return gameMode != null ? gameMode.gameModeTemplateRuleset : null;
    }

    /// <summary>
    /// Get all queryable game modes with the specified <see cref="IGameModeRuleset"/> which satisfy the specified <see cref="GameModeQuery"/> query.
    /// </summary>
    public List<IGameMode> GetGameModesWithRuleSet(IEnumerable<GameModeRulesetId> uids, GameModeQuery query)
    {
        var gameModes = GetGameModesWithRuleSets(uids);
        if (query == null)
            return gameModes;

        return query.Query(gameModes);
    }

    /// <summary>
    /// Gets <see cref="GameModeImpl"/>'s with specified <see cref="UserInterface.GameContentContainer.GameMap"/>.
    /// </summary>
    public List<IGameMode> GetGameModesWithMap(MapId uid)
    {
        if (CheckProviderNotLoadedAndReportError())
            return null;

        return gameModes.Where(m => m.map != null && m.map.mapId == uid).ToList();
    }

    /// <summary>
    /// Get all queryable game modes with the specified <see cref="UserInterface.GameContentContainer.GameMap"/> which satisfy the specified <see cref="GameModeQuery"/> query.
    /// </summary>
    public List<IGameMode> GetGameModesWithMap(MapId uid, GameModeQuery query)
    {
        var gameModes = GetGameModesWithMap(uid);
        if (query == null)
            return gameModes;

        return query.Query(gameModes);
    }

    /// <summary>
    /// Gets <see cref="GameModeImpl"/>'s with specified <see cref="UserInterface.GameContentContainer.GameMap"/>'s.
    /// </summary>
    public List<IGameMode> GetGameModesWithMaps(IEnumerable<MapId> uids)
    {
        if (CheckProviderNotLoadedAndReportError())
            return null;

        return gameModes.Where(m => m.map != null && uids.Contains(m.map.mapId)).ToList();
    }

    /// <summary>
    /// Get all queryable game modes with the specified <see cref="UserInterface.GameContentContainer.GameMap"/> which satisfy the specified <see cref="GameModeQuery"/> query.
    /// </summary>
    public List<IGameMode> GetGameModesWithMaps(IEnumerable<MapId> uids, GameModeQuery query)
    {
        var gameModes = GetGameModesWithMaps(uids);
        if (query == null)
            return gameModes;

        return query.Query(gameModes);
    }

    /// <summary>
    /// Gets a boolean indicating whether the <see cref="GameModeImpl"/>'s name is available.
    /// </summary>
    public bool IsGameModeAvailable(String name)
    {
        if (CheckProviderNotLoadedAndReportError())
            return false;

        if (availableGameModes == null)
        {
            Logging.Logger.Error(GameLog.GAME_MODE, "Attempting to use GameModeProvider before available game modes list has been validated.");
            return false;
        }

        return availableGameModes.Exists(m => m.name == name);
    }

    /// <summary>
    /// Gets a boolean indicating whether the <see cref="GameModeImpl"/> is available.
    /// </summary>
    public bool IsGameModeAvailable(IGameMode mode)
    {
        if (CheckProviderNotLoadedAndReportError())
            return false;

        if (availableGameModes == null)
        {
            Logging.Logger.Error(GameLog.GAME_MODE, "Attempting to use GameModeProvider before available game modes list has been validated.");
            return false;
        }

        return availableGameModes.Exists(m => m.name == mode.name);
    }

    /// <summary>
    /// Gets a boolean indicating whether there is any available <see cref="GameModeImpl"/> with the specified <see cref="IGameModeRuleset"/>.
    /// </summary>
    public bool IsGameModeWithRulesetAvailable(GameModeRulesetId uid)
    {
        if (CheckProviderNotLoadedAndReportError())
            return false;

        // Like the name checks, this guards against a null available list.
        if (availableGameModes == null)
        {
            Logging.Logger.Error(GameLog.GAME_MODE, "Attempting to use GameModeProvider before available game modes list has been validated.");
            return false;
        }

        return availableGameModes.Exists(m => m.gameModeTemplateRuleset != null && m.gameModeTemplateRuleset.rulesetId == uid);
    }

    /// <summary>
    /// Gets a boolean indicating whether there is any available <see cref="UserInterface.GameContentContainer.GameMap"/> with the specified name.
    /// </summary>
    public bool IsGameModeWithMapAvailable(MapId uid)
    {
        if (CheckProviderNotLoadedAndReportError())
            return false;

        if (availableGameModes == null)
        {
            Logging.Logger.Error(GameLog.GAME_MODE, "Attempting to use GameModeProvider before available game modes list has been validated.");
            return false;
        }

        return availableGameModes.Exists(m => m.map != null && m.map.mapId == uid);
    }

    /// <summary>
    /// Compares against the mode's Id rather than its GameModeId.
    /// </summary>
    public IGameMode GetGameModeByHash(int gameModeHash)
    {
        if (CheckProviderNotLoadedAndReportError())
            return null;

        return gameModes.FirstOrDefault(m => m.Id == gameModeHash);
    }

    #region TRY METHODS

    /// <summary>
    /// Try gets the <see cref="GameModeImpl"/> with the given name.
    /// </summary>
    public bool TryGetGameMode(String name, out IGameMode mode)
    {
        mode = GetGameMode(name);
        return mode != null;
    }

    public bool TryGetGameMode(GameModeId uid, out IGameMode mode)
    {
        mode = GetGameMode(uid);
        return mode != null;
    }

    #endregion // TRY METHODS


    public List<GameModeRulesetId> GetGameModeRulesetIds()
    {
        if (CheckProviderNotLoadedAndReportError())
            return null;

        return gameModeRulesetIds;
    }

    public List<MapId> GetMapIds()
    {
        if (CheckProviderNotLoadedAndReportError())
            return null;

        return mapIds;
    }

    /// <summary>
    /// A utility method to check if assets weren't loaded yet and report an error.
    /// </summary>
    private bool CheckProviderNotLoadedAndReportError()
    {
        if (isAssetsLoaded)
            return false;
        
        Logging.Logger.Error(GameLog.GAME_MODE, "Attempting to use GameModeProvider before game modes have been loaded.");
        return true;
    }

    /// <summary>
    /// These commands read the singleton's lists directly and fail if the provider has not loaded
    /// or the available list is unset.
    /// </summary>
    private static void RegisterDebugCommands()
    {
        DebugCommands.Register(DbgCmd.show_all_game_modes, true, "Usage: Shows a list of all game modes.", 
            (param, a_source) => string.Join("\n", RegistrySingleton<GameModeProvider>.instance.gameModes.Select(c => c.name).ToArray()));

        DebugCommands.Register(DbgCmd.show_available_game_modes, true, "Usage: Shows a list of all available game modes which are not disabled.",
            (param, a_source) => string.Join("\n", RegistrySingleton<GameModeProvider>.instance.availableGameModes.Select(c => c.name).ToArray()));
    }

    private static void UnregisterDebugCommands()
    {
        DebugCommands.Unregister(DbgCmd.show_all_game_modes);
        DebugCommands.Unregister(DbgCmd.show_available_game_modes);
    }

    /// <summary>
    /// Commands are registered only while the component is enabled and removed again on disable.
    /// </summary>
    protected virtual void OnEnable()
    {
        RegisterDebugCommands();
    }
    protected virtual void OnDisable()
    {
        UnregisterDebugCommands();
    }
}

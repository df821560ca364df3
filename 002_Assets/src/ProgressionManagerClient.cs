using System.Linq;
using UnityEngine;
using Game.Progression.SaveData;
using Game.Progression.Session;
using Game.Progression.LevellingData;
using Logging;
using WelreLia;
using uLink;

public class ProgressionManagerClient : uLink.MonoBehaviour
{
    private NetworkUserClient m_netUser;
    private NetworkUserClientState m_netUserState;

    /// <summary>
    /// The commander progression info.
    /// </summary>
    /// <value>The commander progression info.</value>
    public int CurrentCommanderLevel
    {
        get
        {
            // m_netUserState is assigned in Start. Reading this property before Start, or when the
            // root has no NetworkUserClient, throws rather than returning 0.
            if (m_netUserState.Character.CharacterProgressionInfo == null)
            {
                Logger.Error(ELogProgressionSystem.Components, "The character progression info in the character data is invalid.");
                return 0;
            }
            if (m_netUserState.Character.CharacterProgressionInfo.CommanderProgressionInfo == null)
            {
                Logger.Error(ELogProgressionSystem.Components, "The commander progression info in the character data is invalid.");
                return 0;
            }
            return m_netUserState.Character.CharacterProgressionInfo.CommanderProgressionInfo.CurrentLevel;
        }
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        Logger.Debug(ELogProgressionSystem.Components, "ProgressionManagerClient - Awake()");
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        Logger.Debug(ELogProgressionSystem.Components, "ProgressionManagerClient - Start()");

        // Retrieve the character data from the player who owns this controller.
        // The controller can only control one player.
        m_netUser = transform.root.GetComponent<NetworkUserClient>();
        m_netUserState = m_netUser.GetComponent<NetworkUserClientState>();

        // Only logs. Every later member still dereferences m_netUserState.Character, so a failure
        // here surfaces there as an exception.
        if(m_netUserState == null || m_netUserState.Character == null)
        {
            Logger.Error(ELogProgressionSystem.Components, "ProgressionManagerClient - NetworkUserServerState component is null or invalid. Cannot retrieve progression save data.");
            return;
        }
    }

    /// <summary>
    /// Gets the levelling data commander.
    /// </summary>
    /// <returns>The levelling data commander.</returns>
    /// <param name="levellingData">Levelling data.</param>
    public bool GetLevellingDataCommander(out CommanderLevellingData levellingData)
    {
        levellingData = null;
        if (m_netUserState.Character.CharacterProgressionInfo == null)
        {
            Logger.Error(ELogProgressionSystem.Components, "The character progression info in the character data is invalid.");
            return false;
        }
        if (m_netUserState.Character.CharacterProgressionInfo.CommanderProgressionInfo == null)
        {
            Logger.Error(ELogProgressionSystem.Components, "The commander progression info in the character data is invalid.");
            return false;
        }
        
        levellingData = new CommanderLevellingData();
        // The data object is returned even when this yields false, so callers must check the bool
        // before using it.
        bool foundLevelRequirement = levellingData.SetLevellingData(m_netUserState.Character);
        return foundLevelRequirement;
    }

        /// <summary>
    /// Gets the levelling data for the specified bot.
    /// </summary>
    /// <returns>The levelling data bot.</returns>
    /// <param name="botId">Bot identifier.</param>
    /// <param name="levellingData">Levelling data.</param>
    public bool GetLevellingDataBot(Bot botId, out BotLevellingData levellingData)
    {
        levellingData = null;
        if( !UidUtils.IsUidValid<Bot>( botId ) ) {
            Logger.Error(ELogProgressionSystem.Components, "Cannot retrieve the bot progression data because the bot ID is not valid.");
            return false;
        }
        if(!UidUtils.IsUidInSection<Bot>(botId)) {
            Logger.ErrorFormat(ELogProgressionSystem.Components, "The bot ID '{0}' was not recognised.", ((int)botId).IntToHex());
            return false;
        }
        if (m_netUserState.Character.CharacterProgressionInfo == null)
        {
            Logger.Error(ELogProgressionSystem.Components, "The character progression info in the character data is invalid.");
            return false;
        }
        if (m_netUserState.Character.CharacterProgressionInfo.BotProgressionInfo == null)
        {
            Logger.Error(ELogProgressionSystem.Components, "The bot progression info in the character data is invalid.");
            return false;
        }

        SaveDataProgressionInfo saveData = null;
        foreach (SaveDataProgressionInfo botInfo in m_netUserState.Character.CharacterProgressionInfo.BotProgressionInfo)
        {
            // The first entry with a matching id wins. Any duplicate ids after it are ignored.
            if (botInfo.BotId == botId)
            {
                saveData = botInfo;
                break;
            }
        }
        levellingData = new BotLevellingData();
        if (saveData == null)
        {
            // The bot has not been unlocked, return the default levelling data
            return levellingData.SetLevellingData(botId);
        }
        return levellingData.SetLevellingData( saveData );
    }

    /// <summary>
    /// Gets bot stat level info.
    /// Sync data the only thing you should be using..
    /// </summary>
    /// <returns>The bot stat.</returns>
    /// <param name="botStatId">Bot stat id.</param>
    public SyncDataBotStat GetBotStat(BotStatId botStatId)
    {
        BotStatId _botStatId = botStatId;

        // This looks up the user state again, independent of m_netUserState, so it works before
        // Start has run.
        NetworkUserClient netUser = transform.root.GetComponent<NetworkUserClient>();
        NetworkUserClientState netUserState = netUser.GetComponent<NetworkUserClientState>();

        // FirstOrDefault yields default(SyncDataBotStat) on no match. The check below catches that
        // only if the default StatUid falls outside the BotStatId section. The default value is
        // still returned.
        SyncDataBotStat stat = netUserState.Character.BotStatInfo.ClientSyncInfo.Stats.FirstOrDefault(s => s.StatUid == _botStatId);

        if( !UidUtils.IsUidInSection<BotStatId>(stat.StatUid)) {
            Logger.ErrorFormat(
                ELogProgressionSystem.Components, 
                "GetBotStat - The bot stat ID '{0}' ({1}) was not recognised or found in the current bot stat sync client data.", 
                UidUtils.GetFullUidName<BotStatId>(_botStatId), 
                _botStatId.IntToHex());
        }
        return stat;
    }
    
    /// <summary>
    /// Gets the commander session info.
    /// </summary>
    /// <returns>The commander session info.</returns>
    /// <param name="commanderInfo">Commander info.</param>
    public bool GetCommanderSessionInfo(out CommanderProgressionSessionInfo commanderInfo) {
        string errorMessage = string.Empty;
        return GetCommanderSessionInfo(out commanderInfo, ref errorMessage);
    }

    public bool GetCommanderSessionInfo(out CommanderProgressionSessionInfo commanderInfo, ref string errorMessage) {
        commanderInfo = null;
        ProgressionSessionSyncDataContainer sessionData = m_netUserState.Character.ProgressionSessionInfoCommander; 
        
        if(sessionData == null) {
            errorMessage = "Unable to retrieve the commander session info because the session data is null.";
            Logger.Error(ELogProgressionSystem.Components, errorMessage);
            // The logged text has no prefix, while the caller's copy gets "Error: " prepended.
            errorMessage = "Error: " + errorMessage;
            return false;
        }
        
        commanderInfo = new CommanderProgressionSessionInfo();
        commanderInfo.CopyDataFrom( sessionData );
        return true;
    }

    /// <summary>
    /// Sets the active bot identifier in the player's progression code.
    /// </summary>
    /// <param name="botId">Bot identifier.</param>
    public void SetCurrentBotId(Bot botId)
    {
        // Requests only. Local progression data changes only when the server syncs back.
        networkView.RPC("SetCurrentBotId", RPCMode.Server, botId);
    }

    /// <summary>
    /// Increases the bot stat player assigned points.
    /// </summary>
    /// <param name="stat">Stat.</param>
    /// <param name="points">Points.</param>
    public void IncreaseBotStatPlayerAssignedPoints(BotStatId stat, int points)
    {
        networkView.RPC("IncreaseBotStatPlayerAssignedPoints", RPCMode.Server, stat, points);
    }

    /// <summary>
    /// Decreases the bot stat player assigned points.
    /// </summary>
    /// <param name="stat">Stat.</param>
    /// <param name="points">Points.</param>
    public void DecreaseBotStatPlayerAssignedPoints(BotStatId stat, int points)
    {
        networkView.RPC("DecreaseBotStatPlayerAssignedPoints", RPCMode.Server, stat, points);
    }
}

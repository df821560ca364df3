/*
 * Answers questions about players' match statistics and builds scoreboard rows from them. Start
 * collects the StatsDataComponent and ChampagneMoment on the same GameObject and wraps the stats
 * component in a StatsDataUtility. Every per-player query goes through that wrapper, so Start must
 * run before any query. Player records are keyed by a network view ID and a faction, and view IDs
 * of a player's objects are first mapped to the view ID of the owning NetworkUserClient. The medal
 * XP methods read rewards and caps from the IGameMode supplied through SetGameMode, which must be
 * called before them.
 */
using System;
using System.Collections.Generic;
using Logging;
using UnityEngine;
using Random = UnityEngine.Random;

public class GameModePlayerStatsManager : uLink.MonoBehaviour
{
    public enum ScoreboardLayout
    {
        Default,
    }

    /// <summary>
    /// Supplied by SetGameMode; the medal methods read XP rewards and the minor medal cap from it.
    /// </summary>
    private IGameMode                 m_GameMode;

    private StatsDataComponent       m_StatsData = null;

    /// <summary>
    /// Created in Start around m_StatsData; holds the per-faction player records that the lookups
    /// here read.
    /// </summary>
    private StatsDataUtility         m_Data = null;

    /// <summary>
    /// Told to clear its cached local view ID whenever Reset starts a new match.
    /// </summary>
    private ChampagneMoment          m_ChampagneMoment = null;       

    public class AwardedMedalParticipantData
    {
        public uLink.NetworkViewID      viewID;
        public string                   displayName;
        public int                      scoreInt;
        public float                    scoreFloat;
        public float                    sortValue;
    }

    void _Start()
    {

    }

    /// <summary>
    /// Clears all player records and, when a ChampagneMoment is present, lets it resolve the local
    /// player again for the new match. m_Data is created in Start, so this needs Start to have run.
    /// </summary>
    public virtual void Reset()
    {
        m_Data.Reset();
        if (m_ChampagneMoment)
        {
            m_ChampagneMoment.StartMatch();
        }
    }

    /// <summary>
    /// Maps the view ID of an object belonging to a player to the view ID of the NetworkUserClient
    /// found among its parents. Each failed step returns the input unchanged, so an ID that cannot
    /// be found or mapped comes back as given.
    /// </summary>
    private uLink.NetworkViewID GetNetworkUserViewID(uLink.NetworkViewID a_gameObjectNetworkViewID)
    {
        uLink.NetworkView networkview = uLink.NetworkView.Find(a_gameObjectNetworkViewID);
        if (networkview == null)
        {
            return a_gameObjectNetworkViewID;
        }

        GameObject go = networkview.gameObject;
        if (go == null)
        {
            return a_gameObjectNetworkViewID;
        }

        NetworkUserClient networkUserClient = go.GetComponentInParents<NetworkUserClient>(true);
        if (networkUserClient == null)
        {
            return a_gameObjectNetworkViewID;
        }

        networkview = uLink.NetworkView.Get(networkUserClient.gameObject);
        if (networkview == null)
        {
            return a_gameObjectNetworkViewID;
        }
       
        return networkview.viewID;
    }

    /// <summary>
    /// True once the player owning the object has a nonzero death count. False when the object has
    /// no network view or when no record exists for its user and faction.
    /// </summary>
    public bool HasPlayerDied(GameObject a_gameObject)
    {
        uLink.NetworkViewID viewID = GetNetworkUserViewID(a_gameObject);
        if (viewID != uLink.NetworkViewID.unassigned)
        {
            StatsData data = m_Data.Get(viewID.id, FactionProvider.GetFaction(a_gameObject, true));
            if (data != null)
            {
                if(data.m_Deaths != 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The commander level is stored as a string and parsed here, so int.Parse throws on text that
    /// is not a whole number; a missing record gives 0.
    /// </summary>
    public int GetPlayerCommanderLevel(uLink.NetworkViewID a_viewID, Faction a_faction)
    {
        StatsData data = m_Data.Get(a_viewID.id, a_faction);
        if (data != null)
        {
            return int.Parse(data.m_CommanderLevel);
        }
        return 0;
    }

    /// <summary>
    /// Appends rows to the given list without clearing it. Autobot and Decepticon are handled
    /// directly; any other faction, UNKNOWN included, recurses into Autobot and then Decepticon, so
    /// rows come out grouped by faction in that order.
    /// </summary>
    public void FillScoreboardData(bool a_checkForPlayerPresence, Faction a_faction, ref List<ScoreboardData> scoreboardData)
    {
        switch (a_faction)
        {
            case Faction.AUTOBOT:
                for (int i = 0; i < m_Data.AutobotCount(); ++i)
                {
                    StatsData data = m_Data.GetAutobotData(i);
                    if (data == null)
                    {
                        continue;
                    }

                    bool isPresent = true;
                    // With the presence check on, a player marked absent is still listed if its
                    // network view can be found.
                    if (a_checkForPlayerPresence)
                    {
                        isPresent = data.m_UserPresent;
                        // temp fix for possible null player present
                        if (isPresent == false)
                        {
                            uLink.NetworkViewID playerViewID = new uLink.NetworkViewID(data.m_ViewID);
                            if (uLink.NetworkView.Find(playerViewID) != null)
                            {
                                isPresent = true;
                            }
                        }
                    }

                    if (isPresent == false)
                    {
                        continue;
                    }

                    // The commander level fills the rank, and the score is floored, so 12.9
                    // becomes 12. Damage and healing add their health and shield parts, then
                    // truncate: 40.6 + 10.6 = 51.2 becomes 51. Points captured and control point
                    // time fill the meteor site columns, and flags returned is 0. The in-game
                    // column takes the stored presence flag rather than the check above, so a
                    // player kept by the view lookup still shows as not in game.
                    ScoreboardData scoreboardDataToAdd = new ScoreboardData(data.m_ViewID,
                                                                            data.m_Name,
                                                                            data.m_Kills,
                                                                            data.m_Deaths,
                                                                            data.m_Assists,
                                                                            data.m_CommanderLevel,
                                                                            Mathf.FloorToInt(data.m_Score),
                                                                            data.m_Ping,
                                                                            Faction.AUTOBOT,
                                                                            data.m_SkillScore,
                                                                            data.m_BlockedFromPlay,
                                                                            data.m_UserPresent,
                                                                            data.m_BotsUsed,
                                                                            (int)(data.m_PlayerDamageToHealth + data.m_PlayerDamageToShields),
                                                                            (int)(data.m_PlayerHealingToHealth + data.m_PlayerHealingToShields),
                                                                            (int)data.m_DamageTakenTotal,
                                                                            (int)data.m_HealingTakenTotal,
                                                                            data.m_PointsCaptured,
                                                                            (int)data.m_TimeInControlPoint,
                                                                            data.m_FlagsCaptured,
                                                                            0);

                    scoreboardData.Add(scoreboardDataToAdd);
                }
                break;
            case Faction.DECEPTICON:
                for (int i = 0; i < m_Data.DecepticonCount(); ++i)
                {
                    StatsData data = m_Data.GetDecepticonData(i);
                    if (data == null)
                    {
                        continue;
                    }

                    bool isPresent = true;
                    if (a_checkForPlayerPresence)
                    {
                        isPresent = data.m_UserPresent;
                        // temp fix for possible null player present
                        if (isPresent == false)
                        {
                            uLink.NetworkViewID playerViewID = new uLink.NetworkViewID(data.m_ViewID);
                            if (uLink.NetworkView.Find(playerViewID) != null)
                            {
                                isPresent = true;
                            }
                        }
                    }

                    if (isPresent == false)
                    {
                        continue;
                    }

                    // Same mapping as the Autobot branch, with the faction fixed to Decepticon.
                    ScoreboardData scoreboardDataToAdd = new ScoreboardData(data.m_ViewID,
                                                                            data.m_Name,
                                                                            data.m_Kills,
                                                                            data.m_Deaths,
                                                                            data.m_Assists,
                                                                            data.m_CommanderLevel,
                                                                            Mathf.FloorToInt(data.m_Score),
                                                                            data.m_Ping,
                                                                            Faction.DECEPTICON,
                                                                            data.m_SkillScore,
                                                                            data.m_BlockedFromPlay,
                                                                            data.m_UserPresent,
                                                                            data.m_BotsUsed,
                                                                            (int)(data.m_PlayerDamageToHealth + data.m_PlayerDamageToShields),
                                                                            (int)(data.m_PlayerHealingToHealth + data.m_PlayerHealingToShields),
                                                                            (int)data.m_DamageTakenTotal,
                                                                            (int)data.m_HealingTakenTotal,
                                                                            data.m_PointsCaptured,
                                                                            (int)data.m_TimeInControlPoint,
                                                                            data.m_FlagsCaptured,
                                                                            0);

                    scoreboardData.Add(scoreboardDataToAdd);
                }
                break;
            default:
                {
                    //recurse to each faction
                    FillScoreboardData(a_checkForPlayerPresence, Faction.AUTOBOT, ref scoreboardData);
                    FillScoreboardData(a_checkForPlayerPresence, Faction.DECEPTICON, ref scoreboardData);
                }
                break;
        }
    }

    /// <summary>
    /// With the defaults, returns the present players of both factions, Autobots first.
    /// </summary>
    public List<ScoreboardData> GenerateScoreboardData(bool a_checkForPlayerPresence = true, Faction a_faction = Faction.UNKNOWN)
    {
        List<ScoreboardData> scoreboardData = new List<ScoreboardData>();
        FillScoreboardData(a_checkForPlayerPresence, a_faction, ref scoreboardData);
        return scoreboardData;
    }
    
    /// <summary>
    /// Returns the stored display name, or the literal string error when the view cannot be found
    /// or has no record for its object's faction; ChampagneMoment shows this value in two-player
    /// moments.
    /// </summary>
    public string GetNameFromViewID(uLink.NetworkViewID a_viewID)
    {
        uLink.NetworkView networkView = uLink.NetworkView.Find(a_viewID);
        if(networkView == null)
        {
            Logger.Error(GameLog.MANAGERS, "GameModePlayerStatsManager GetNameFromViewID viewID: " + a_viewID.ToString() + " player not found");
            return "error";
        }

        StatsData data = m_Data.Get(a_viewID.id, FactionProvider.GetFaction(networkView.gameObject, true));
        if (data == null)
        {
            Logger.Error(GameLog.MANAGERS, "GameModePlayerStatsManager GetNameFromViewID viewID: " + a_viewID.ToString() + " no data found");
            return "error";
        }

        return data.m_Name;
    }

    /// <summary>
    /// Requires the view to exist, then checks the Autobot records before the Decepticon ones, so
    /// an ID present in both reports Autobot. Unlike the name lookup, this does not consult the
    /// object's own faction.
    /// </summary>
    public Faction GetFactionFromViewID(uLink.NetworkViewID a_viewID)
    {
        uLink.NetworkView networkView = uLink.NetworkView.Find(a_viewID);
        if (networkView == null)
        {
            Logger.Error(GameLog.MANAGERS, "GameModePlayerStatsManager GetNameFromViewID viewID: " + a_viewID.ToString() + " player not found");
            return Faction.UNKNOWN;
        }

        StatsData data = m_Data.Get(a_viewID.id, Faction.AUTOBOT);
        if (data != null)
        {
            return Faction.AUTOBOT;
        }
        data = m_Data.Get(a_viewID.id, Faction.DECEPTICON);
        if (data != null)
        {
            return Faction.DECEPTICON;
        }

        return Faction.UNKNOWN;
    }

    /// <summary>
    /// Returns false both when the player is not blocked and when the view or its record is
    /// missing.
    /// </summary>
    public bool GetBlockedFromViewID(uLink.NetworkViewID a_viewID)
    {
        uLink.NetworkView networkView = uLink.NetworkView.Find(a_viewID);
        if(networkView == null)
        {
            Logger.Error(GameLog.MANAGERS, "GameModePlayerStatsManager GetBlockedFromViewID viewID: " + a_viewID.ToString() + " player not found");
            return false;
        }

        StatsData data = m_Data.Get(a_viewID.id, FactionProvider.GetFaction(networkView.gameObject, true));
        if (data == null)
        {
            Logger.Error(GameLog.MANAGERS, "GameModePlayerStatsManager GetBlockedFromViewID viewID: " + a_viewID.ToString() + " no data found");
            return false;
        }

        return data.m_BlockedFromPlay;
    }

    /// <summary>
    /// Major MVP medals pay MajorMVPMedalXPReward, other major medals pay MajorMedalXPReward, and
    /// any other medal type pays MinorMedalXPReward; a medal with no database entry pays 0.
    /// </summary>
    public float GetXPAwardForMedal(WelreLia.Medal a_medalID)
    {
        MedalData medalData = GameItemDatabase.GetItem<MedalData>((int)a_medalID);
        if(medalData != null)
        {
            if(medalData.m_Type == MedalData.MedalType.Major)
            {
                switch(a_medalID)
                {
                    case WelreLia.Medal.TDM_MVP:
                    case WelreLia.Medal.CTF_MVP:
                    case WelreLia.Medal.Defence_MVP:
                    case WelreLia.Medal.KotH_MVP:
                        return m_GameMode.MajorMVPMedalXPReward;
                }
                
                return m_GameMode.MajorMedalXPReward;
            }
            else
            {
                return m_GameMode.MinorMedalXPReward;
            }
        }

        return 0; //dont award medals if the data doesn't exist.
    }

    public float GetMinorMedalCap()
    {
        return m_GameMode.MinorMedalCap;
    }

    /// <summary>
    /// Resolves the object to its user's view ID first; a null object, or one without a network
    /// view, gives unassigned, which the overload below rejects with zeroed results.
    /// </summary>
    public void GetMedalAwardsInformation(GameObject a_gameObject, ref float a_majorMedalScore, ref float a_minorMedalScore, ref int a_majorMedalCount, ref int a_minorMedalCount)
    {
        uLink.NetworkViewID viewId = GetNetworkUserViewID(a_gameObject);

        GetMedalAwardsInformation(viewId, ref a_majorMedalScore, ref a_minorMedalScore, ref a_majorMedalCount, ref a_minorMedalCount);
    }

    /// <summary>
    /// All four outputs are zeroed first, so every early return leaves them at zero.
    /// </summary>
    public void GetMedalAwardsInformation(uLink.NetworkViewID a_viewID, ref float a_majorMedalScore, ref float a_minorMedalScore, ref int a_majorMedalCount, ref int a_minorMedalCount)
    {
        a_majorMedalScore = 0;
        a_minorMedalScore = 0;
        a_minorMedalCount = 0;
        a_majorMedalCount = 0;

        if(a_viewID == uLink.NetworkViewID.unassigned)
        {
            Logger.Error(GameLog.MANAGERS, "GameModePlayerStatsManager GetMedalAwardsInformation viewId is unassigned");
            return;
        }

        uLink.NetworkView networkView = uLink.NetworkView.Find(a_viewID);
        if (networkView == null)
        {
            Logger.Error(GameLog.MANAGERS, "GameModePlayerStatsManager GetMedalAwardsInformation viewID: " + a_viewID.ToString() + " player not found");
            return;
        }

        NetworkUserClientState networkUserClientState  = networkView.gameObject.GetComponentInParentsOrChildren<NetworkUserClientState>();
        if (networkUserClientState == null)
        {
            Logger.Error(GameLog.MANAGERS, "GameModePlayerStatsManager GetMedalAwardsInformation viewID: " + a_viewID.ToString() + " NetworkUserClientState not found");
            return;
        }

        // The medal list comes from the player's session stats, on the client state found around
        // the view's object, not from the stats records used elsewhere here.
        SessionStats sessionStats = networkUserClientState.Character.sessionStats;
        for(int i=0;i<sessionStats.m_MedalsEarned.Length; ++i)
        {
            // Entries with ID 0 or an earned count of 0 are skipped.
            if (sessionStats.m_MedalsEarned[i].m_AwardlID == 0 || sessionStats.m_MedalsEarned[i].m_EarnedCount == 0)
            {
                continue;
            }
            
            float medalValue = GetXPAwardForMedal((WelreLia.Medal)sessionStats.m_MedalsEarned[i].m_AwardlID);
            // A medal counts as minor when its XP equals the minor reward. Minor medals past the
            // cap still raise the count but add no score: with a cap of 3 and a reward of 10, five
            // minor medals give a score of 30 and a count of 5.
            if(medalValue == m_GameMode.MinorMedalXPReward)
            {
                if (a_minorMedalCount < m_GameMode.MinorMedalCap)
                {
                    a_minorMedalScore += medalValue;
                }
                ++a_minorMedalCount;
            }
            else
            {
                a_majorMedalScore += medalValue;
                ++a_majorMedalCount;
            }
        }
    }

    /// <summary>
    /// Logs but carries on when either component is missing; m_Data is still created, wrapping
    /// whatever was found.
    /// </summary>
    void Start()
    {
        m_StatsData = GetComponent<StatsDataComponent>();
        if(m_StatsData == null)
        {
           Logger.Error(GameLog.MANAGERS, "GameModePlayerStatsManager failed to get StatsDataComponent");
        }
     
        m_ChampagneMoment = GetComponent<ChampagneMoment>();
        if (m_ChampagneMoment == null)
        {
            Logger.Error(GameLog.MANAGERS, "GameModePlayerStatsManager failed to get ChampagneMoment");
        }
         
        m_Data = new StatsDataUtility();
        m_Data.SetStatsDataComponent(m_StatsData);

        _Start();
    }

    public void SetGameMode(IGameMode a_gameModeToSet)
    {
        m_GameMode = a_gameModeToSet;
    }

    /// <summary>
    /// Counts come straight from the stats records with no presence check; any faction other than
    /// Autobot or Decepticon gives the total of both.
    /// </summary>
    public int GetPlayerCount(Faction a_faction = Faction.UNKNOWN)
    {
        switch (a_faction)
        {
            case Faction.AUTOBOT:
                return m_Data.AutobotCount();
            case Faction.DECEPTICON:
                return m_Data.DecepticonCount();
            default:
                return (m_Data.AutobotCount() + m_Data.DecepticonCount());
        }
    }

    /// <summary>
    /// Overload for objects: passes the object's own network view ID to the mapping above; a null
    /// object, or one without a view, gives unassigned.
    /// </summary>
    uLink.NetworkViewID GetNetworkUserViewID(GameObject a_gameObject)
    {
        if (a_gameObject == null)
        {
            return uLink.NetworkViewID.unassigned;
        }

        uLink.NetworkView networkUser = uLink.NetworkView.Get(a_gameObject);
        if (networkUser != null)
        {
            return GetNetworkUserViewID(networkUser.viewID);
        }
        return uLink.NetworkViewID.unassigned;
    }

    /// <summary>
    /// Returns the component found in Start; null before Start runs or when none was found.
    /// </summary>
    public StatsDataComponent GetStatsDataComponent()
    {
        return m_StatsData;
    }

    /// <summary>
    /// Returns the wrapper created in Start; null before Start runs.
    /// </summary>
    public StatsDataUtility GetStatsDataUtilityComponent()
    {
        return m_Data;
    }
};

using System;
using UnityEngine;
using PropertySystem;
using Game;

/// <summary>
/// Contains all the stats objects for a single commander.
/// </summary>
[Serializable]
public class CommanderStats
{
    /// <summary>
    /// Contains stats for each map this commander has played.
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save), Crt]
    public MapStats[] m_MapStats;

    /// <summary>
    /// The unique id of the map in which these stats were captured.
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner)]
    public WelreLia.MapId m_MapUid;

    /// <summary>
    /// The unique id of the game mode in which these stats were captured.
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner)]
    public WelreLia.GameModeRulesetId m_GameModeUid;

    /// <summary>
    /// The unique id of the bot in which these stats were captured.
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner)]
    public WelreLia.Bot m_BotUid;

    /// <summary>
    /// The unique id of the weapon in which these stats were captured.
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner)]
    public WelreLia.WeaponId m_WeaponUid;

    /// <summary>
    /// The unique id of the module in which these stats were captured.
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner)]
    public WelreLia.BotModuleId m_ModuleUid;

    /// <summary>
    /// Stats relating to the player's match play and overall win/loss/draw.
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public ResultStats m_ResultStats;

    /// <summary>
    /// Stats relating to weapon proficiency.
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public WeaponProficiencyStats m_WeaponProficiencyStats;

    /// <summary>
    /// The total points earned by the player.
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public float m_PointsScore;

    /// <summary>
    /// The total time played.
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public float m_TimePlayed;

    /// <summary>
    /// The total relics earned by the player.
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public int m_RelicsEarned;

    /// <summary>
    /// The total energon collected by the player. 
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public float m_EnergonCollected;

    /// <summary>
    /// When items have been earned this will contain the info on what medals, how many times and how rare.
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save), Crt]
    public AwardsEarned[] m_MedalsEarned;

    /// <summary>
    /// When items have been earned this will contain the info on what medals, how many times and how rare.
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save), Crt]
    public AwardsEarned[] m_ChampagneMomentsEarned;

    /// <summary>
    /// When items have been earned this will contain the info for any achievements etc
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save), Crt]
    public AchievementStats[] m_Achievements;

    /// <summary>
    /// The time the match begins.
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner)]
    public DateTime m_matchStartTime;

    /// <summary>
    /// Seconds needed to be added to UTC to get to any 'server game mode timezone'
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner)]
    public int m_utcOffset;

    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public string m_lastMatchPlayedTime;

    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public string m_lastMatchWonTime;

    [SyncProperty(PropertyFlags.syncOwner)]
    public int m_firstMatchBonusEnergon = 0;

    [SyncProperty(PropertyFlags.syncOwner)]
    public int m_firstWinBonusEnergon = 0;
    
    [SyncProperty(PropertyFlags.syncOwner)]
    public int m_firstWinBonusXP = 0;

    public CommanderStats()
    {
        this.m_ResultStats = new ResultStats();
        this.m_WeaponProficiencyStats = new WeaponProficiencyStats();
        this.m_MedalsEarned = new AwardsEarned[] { };
        this.m_ChampagneMomentsEarned = new AwardsEarned[] { };
        this.m_Achievements = new AchievementStats[] { };

        // The "s" format gives a sortable ISO 8601 string, so an unplayed commander reads as the
        // minimum date rather than null.
        this.m_lastMatchPlayedTime = DateTime.MinValue.ToString("s");
        this.m_lastMatchWonTime = DateTime.MinValue.ToString("s");
    }
}

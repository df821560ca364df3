using System;
using System.Collections.Generic;
using System.Linq;
using PropertySystem;
using UnityEngine;


/// <summary>
/// Contains all the stats objects for a single bot.
/// </summary>
[Serializable]
public class BotStats
{
    /// <summary>
    /// The unique ID for this bot.
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public WelreLia.Bot m_Uid;

    /// <summary>
    /// Contains all of the stats for this bot. 
    /// </summary>
    [Crt, SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public WeaponStats[] m_WeaponStats;

    /// <summary>
    /// The total points earned by the player for this bot. 
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public float m_PointsScore;

    /// <summary>
    /// The total time played in this bot.
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public float m_TimePlayed;

    /// <summary>
    /// The total relics earned by the player for this bot.
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public int m_RelicsEarned;

    /// <summary>
    /// The total energon collected by the player for this bot. 
    /// </summary>
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public float m_EnergonCollected;

    [SyncProperty(PropertyFlags.syncOwner)]
    public float m_XPAwarded;
}
public static class BotStatsExtensions
{
    /// <summary>
    /// Combine our stats with another stats bundle.
    /// </summary>
    public static void Aggregate(this BotStats stats, ref BotStats[] other)
    {
        var bot = GetBot(stats.m_Uid, ref other, true);
        if (bot != null)
        {
            bot.m_TimePlayed += stats.m_TimePlayed;
        }
    }

    /// <summary>
    /// Combine our stats with the global proficiency stats.
    /// </summary>
    public static void Aggregate(this BotStats stats, Dictionary<WeaponModuleKey, WeaponProficiencyStats> other)
    {
        if (stats.m_WeaponStats != null)
        {
            for (int j = 0; j < stats.m_WeaponStats.Length; j++)
            {
                stats.m_WeaponStats[j].Aggregate(other);
            }
        }
    }

    /// <summary>
    /// Looks up by bot id; with createIfMissing the array is grown by one and the caller's
    /// reference replaced, so any other references to the old array miss the new entry.
    /// </summary>
    public static BotStats GetBot(WelreLia.Bot botId, ref BotStats[] stats, bool createIfMissing)
    {
        if (stats != null)
        {
            for (int i = 0; i < stats.Length; ++i)
            {
                if (stats[i].m_Uid == botId)
                {
                    return stats[i];
                }
            }
        }

        // Pretty formatted stats are server only so we should create a entry just in case it's null
        if (createIfMissing)
        {
            var size = stats == null ? 0 : stats.Length;
            Array.Resize(ref stats, size + 1);

            var newBotStat = new BotStats();
            newBotStat.m_Uid = botId;

            stats[size] = newBotStat;

            return stats[size];
        }

        return null;
    }

    public static BotStats[] MostPlayed(BotStats[] stats)
    {
        if (stats != null)
        {
            // OrderByDescending returns a new sorted array and leaves the input order as it was;
            // bots with equal time keep their original order.
            return stats.OrderByDescending(vc => vc.m_TimePlayed).ToArray();
        }
        return null;
    }
}

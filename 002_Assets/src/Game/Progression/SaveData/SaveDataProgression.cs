/*
 * Serializable data shapes for progression state: commander and bot XP and levels, stat points per
 * collection and per bot stat, power cores and tints. Each field carries a PropertyUsage flag set
 * (save, syncOwner or all), which tells the property system which of its channels handle that
 * field. Fields that also carry SyncOnly, and the SyncData classes made entirely of them, have no
 * save flag, so they are sync-only values alongside the saved ones.
 */
using PropertyUsage = PropertySystem.SyncPropertyAttribute;
namespace Game.Progression.SaveData
{
    using PropertySystem;
    using System;
    using System.Runtime.CompilerServices;
    using WelreLia;

    [Serializable]
    public class SaveDataBotStat
    {
        [PropertyUsage(PropertyUsageFlags.save)]
        public BotStatId StatUid;
        [PropertyUsage(PropertyUsageFlags.save)]
        public int AssignedPoints;
    }

    [Serializable]
    public class SaveDataBotStatCollection
    {
        [PropertyUsage(PropertyUsageFlags.save)]
        public Bot BotId;
        [PropertyUsage(PropertyUsageFlags.save)]
        public int AvailablePoints;
        [PropertyUsage(PropertyUsageFlags.save)]
        public int UsedPoints;
        [PropertyUsage(PropertyUsageFlags.save)]
        public SaveDataBotStat[] BotStats;
    }

    [Serializable]
    public class SaveDataBotStatInfo
    {
        [PropertyUsage(PropertyUsageFlags.save)]
        public SaveDataBotStatCollection[] BotStatCollections;
        [PropertyUsage(PropertyUsageFlags.syncOwner), SyncOnly]
        public SyncDataBotStatPoints ClientSyncInfo;
    }

    [Serializable]
    public class SaveDataCollectionStatPointInfo
    {
        [PropertyUsage(PropertyUsageFlags.save)]
        public BotStatCollectionId CollectionId;
        [PropertyUsage(PropertyUsageFlags.save)]
        public int AvailableStatPoints;
        [PropertyUsage(PropertyUsageFlags.save)]
        public int UsedStatPoints;
    }

    [Serializable]
    public class SaveDataProgression
    {
        [PropertyUsage(PropertyUsageFlags.syncOwner | PropertyUsageFlags.save)]
        public SaveDataProgressionInfo CommanderProgressionInfo;
        [PropertyUsage(PropertyUsageFlags.syncOwner | PropertyUsageFlags.save)]
        public SaveDataProgressionInfo[] BotProgressionInfo;
    }

    [Serializable]
    public class SaveDataProgressionInfo
    {
        [PropertyUsage(PropertyUsageFlags.syncOwner | PropertyUsageFlags.save)]
        public int CurrentXP;
        /// <summary>
        /// The only field here flagged with all rather than a chosen set of channels.
        /// </summary>
        [PropertyUsage(PropertyUsageFlags.all)]
        public int CurrentLevel;
        /// <summary>
        /// BoostedLevel and the two total-XP fields below are syncOwner only, so the save channel
        /// does not carry them.
        /// </summary>
        [PropertyUsage(PropertyUsageFlags.syncOwner)]
        public int BoostedLevel;
        [PropertyUsage(PropertyUsageFlags.syncOwner)]
        public int CurrentLevelTotalXP;
        [PropertyUsage(PropertyUsageFlags.syncOwner)]
        public int NextLevelTotalXP;
        [PropertyUsage(PropertyUsageFlags.save)]
        public SaveDataCollectionStatPointInfo[] CollectionStatPointInfo;
        [PropertyUsage(PropertyUsageFlags.syncOwner | PropertyUsageFlags.save)]
        public int UnlockedPowerCoreSlots;
        [PropertyUsage(PropertyUsageFlags.syncOwner | PropertyUsageFlags.save)]
        public int[] UnlockedPowerCoreTypes;
        [PropertyUsage(PropertyUsageFlags.syncOwner | PropertyUsageFlags.save)]
        public PowerCores[] AvailablePowerCores;
        [PropertyUsage(PropertyUsageFlags.syncOwner | PropertyUsageFlags.save)]
        public Bot BotId;
        [PropertyUsage(PropertyUsageFlags.syncOwner | PropertyUsageFlags.save)]
        public BotTintId[] AvailableBotTints;
    }

    [Serializable]
    public class SyncDataBotStat
    {
        [PropertyUsage(PropertyUsageFlags.syncOwner), SyncOnly]
        public BotStatId StatUid;
        [PropertyUsage(PropertyUsageFlags.syncOwner), SyncOnly]
        public float StatUnmodifiedBenefit;
        [PropertyUsage(PropertyUsageFlags.syncOwner), SyncOnly]
        public float StatModifiedBenefit;
        [PropertyUsage(PropertyUsageFlags.syncOwner), SyncOnly]
        public float StatValueModifier;
        [PropertyUsage(PropertyUsageFlags.syncOwner), SyncOnly]
        public int BasePoints;
        [PropertyUsage(PropertyUsageFlags.syncOwner), SyncOnly]
        public int MaxAssignablePoints;
        [PropertyUsage(PropertyUsageFlags.syncOwner), SyncOnly]
        public int AssignedPoints;
        [PropertyUsage(PropertyUsageFlags.syncOwner), SyncOnly]
        public int TotalPoints;
    }

    [Serializable]
    public class SyncDataBotStatPoints
    {
        [PropertyUsage(PropertyUsageFlags.syncOwner), SyncOnly]
        public int AvailablePoints;
        [PropertyUsage(PropertyUsageFlags.syncOwner), SyncOnly]
        public int UsedPoints;
        [PropertyUsage(PropertyUsageFlags.syncOwner), SyncOnly]
        public SyncDataBotStat[] Stats;
    }
}

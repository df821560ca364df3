/*
 * Holds per-faction match stats and awarded medals as synced properties: stats are flagged
 * syncOthers, medals and their participant records syncAll. Every array starts empty rather than
 * null.
 */
using PropertySystem;
using System;
using SyncTarget = PropertySystem.PropertyFlags;

public class StatsDataComponent : PropertyContainerComponent
{
    [SyncProperty(SyncTarget.syncOthers)]
    public StatsData[] m_AutobotStatsData = new StatsData[0];

    [SyncProperty(SyncTarget.syncOthers)]
    public StatsData[] m_DecepticonStatsData = new StatsData[0];

    [SyncProperty(SyncTarget.syncAll)]
    public AwardedMedalData[] m_AutobotAwardedMedals = new AwardedMedalData[0];

    [SyncProperty(SyncTarget.syncAll)]
    public AwardedMedalData[] m_DecepticonAwardedMedals = new AwardedMedalData[0];

    [Serializable]
    public class AwardedMedalTransmitParticipantData
    {
        [SyncProperty(SyncTarget.syncAll)]
        public string displayName;

        [SyncProperty(SyncTarget.syncAll)]
        public Faction faction;

        [SyncProperty(SyncTarget.syncAll)]
        public int scoreInt;

        [SyncProperty(SyncTarget.syncAll)]
        public float scoreFloat;

        [SyncProperty(SyncTarget.syncAll)]
        public float sortValue;
    }

    [Serializable]
    public class AwardedMedalData
    {
        [SyncProperty(SyncTarget.syncAll)]
        public WelreLia.Medal medal;

        /// <summary>
        /// Starts empty, so a medal with no participants has a zero-length array.
        /// </summary>
        [SyncProperty(SyncTarget.syncAll)]
        public StatsDataComponent.AwardedMedalTransmitParticipantData[] participants = new StatsDataComponent.AwardedMedalTransmitParticipantData[0];
    }
}

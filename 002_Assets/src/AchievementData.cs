using System;
using UnityEngine;

[Serializable]
public class AchievementData : AwardData
{
    [Serializable]
    public class Tier
    {
        /// <summary>
        /// One threshold per tracked value; every tier must have the same length, and the value
        /// arrays passed in must match it.
        /// </summary>
        public float[] m_ValueToReach;
        public RewardType m_RewardType;
        public float m_RewardAmount = 1;
    }

    public Tier[] m_Tiers;
    public AwardTiers m_GameTier = AwardTiers.Complete;


    /* 
     -1: m_Tiers is not set.
     0: The values provided are missing, do not match the tiers' value count, or have not achieved any of the available tiers.
    >0: The number of tiers the values provided have achieved.
     */
    /// <summary>Returns what this achievement's tier is at the given values.</summary>
    public int GetTierForValue(float[] _values)
    {
        // Returns -1 when no tiers are set, 0 when the values are missing or the wrong length, and
        // otherwise the number of tiers reached.
        if (m_Tiers != null)
        {
            if (_values == null)
            {
                return 0;
            }
            // Only the first tier's length is compared, so later tiers are assumed to have the
            // same length.
            if (m_Tiers[0].m_ValueToReach.Length != _values.Length)
            {
                return 0;
            }

            // Tiers are read in order and the first one missed ends the scan, so later tiers
            // cannot be reached out of order. For example, thresholds {5},{10},{20} with value
            // {12} give 2.
            for (int i = 0; i < m_Tiers.Length; ++i)
            {
                for (int j = 0; j < m_Tiers[i].m_ValueToReach.Length; ++j)
                {
                    // A tier counts only if every value meets its threshold; a single shortfall
                    // stops it.
                    if (_values[j] < m_Tiers[i].m_ValueToReach[j])
                    {
                        return i;
                    }
                }
            }
            // Every tier was reached.
            return m_Tiers.Length;
        }
        return -1;
    }

    /// <summary>Returns the number of tiers in this achievement.</summary>
    public int GetNumTiers()
    {
        if (m_Tiers != null)
        {
            return m_Tiers.Length;
        }

        return 0;
    }

    /// <summary> Returns the total value needed to reach the highest tier. </summary>
    public float GetTotalValueToReach()
    {
        float totalValue = 0f;
        // Only the last tier counts, because it is taken to hold the highest thresholds.
        if (m_Tiers != null)
        {
            // An empty m_Tiers array would make Length - 1 equal -1 and index out of range.
            if( m_Tiers[m_Tiers.Length - 1] != null )
            {
                if( m_Tiers[m_Tiers.Length - 1].m_ValueToReach != null )
                {
                    // The last tier's thresholds are summed. For example, {10, 5} gives 15.
                    for( int i = 0; i < m_Tiers[m_Tiers.Length - 1].m_ValueToReach.Length; ++i )
                    {
                        totalValue += m_Tiers[m_Tiers.Length - 1].m_ValueToReach[i];
                    }
                }
            }
        }

        return totalValue;
    }
}

/*
 * Reward settings asset for a game mode. It holds win, lose and draw tables, a milestone table,
 * item rewards, bonuses for a first match and a first win, and a table of multipliers keyed by
 * commander level. When m_ScaleRewardsEnabled is set, relic and XP rewards are scaled by a
 * percentage derived from the match length through CalcScaledRewardsPercentage. When it is clear,
 * the inputs pass through unchanged.
 */
using System.Collections.Generic;
using talneria;
using UnityEngine;
using System;

public class GameModeRewards : ScriptableObject
{
    [Serializable]
    public class RewardTable
    {
        public int relics;
        [ObjectiveId]
        public int XPUid;
        public int m_Energon;
        public int factionWarPoints;
        public int itemRolls;
        public ItemUnlockReward[] itemUnlocks;
    }

    [Serializable]
    public class EnergonRewardMultiplier
    {
        public int m_CommanderLevel;
        public float m_Multiplier = 1;

        public EnergonRewardMultiplier(int commanderLevel, float multiplier)
        {
            m_CommanderLevel = commanderLevel;
            m_Multiplier = multiplier;
        }
    }

    [Serializable]
    public class RewardItem
    {
        [ObjectiveId]
        public int itemUid;
        public int quantity;
    }

    [Serializable]
    public class ItemUnlockReward
    {
        [ObjectiveId]
        public int unlockUid;
    }
    
    public RewardTable win;
    public RewardTable lose;
    public RewardTable draw;

    public RewardTable milestoneReward;
    public int milestoneIncraments;

    public List<RewardItem> itemList = new List<RewardItem>();

    /// <summary>
    /// The lookup returns the last entry whose level is at or below the commander level, so
    /// entries are scanned in reverse array order.
    /// </summary>
    public EnergonRewardMultiplier[] m_RewardMultiplier =
        new EnergonRewardMultiplier[]
            {
                new EnergonRewardMultiplier(10, 1.0f),
                new EnergonRewardMultiplier(20, 2.0f),
                new EnergonRewardMultiplier(30, 3.0f),
                new EnergonRewardMultiplier(50, 4.0f)
            };
    
    // Calc Scaled Rewards
    // Based on total Game Time in seconds
    public bool m_ScaleRewardsEnabled = false;
    /// <summary>
    /// Time in seconds at which the percentage reaches 100 before any bonus is added.
    /// </summary>
    public int m_ScaledRewards_AvgT = 900;
    /// <summary>
    /// Match times are clamped to this value, and a match this long earns the full MaxR percentage.
    /// </summary>
    public int m_ScaledRewards_MaxT = 1800;
    public float m_ScaledRewards_XP_MinR = 10.0f;
    public float m_ScaledRewards_XP_MaxR = 150.0f;
    public float m_scaledRewards_XP_CO = 120.0f;
    public float m_ScaledRewards_IGC_MinR = 10.0f;
    public float m_ScaledRewards_IGC_MaxR = 144.9f;
    public float m_scaledRewards_IGC_CO = -1.8f;

    // First Time Play Rewards
    public int firstMatchBonusEnergon = 400;
    /// <summary>
    /// Plain values; no method in this class reads them or the first-match bonus.
    /// </summary>
    public int firstWinBonusEnergon = 600;

    // calcs rewards multiplier based on commanderLevel
    public float GetMultiplierForCommanderLevel(int commanderLevel)
    {
        if(m_RewardMultiplier == null)
        {
            return 1.0f;
        }

        // The reverse scan assumes the array is sorted by ascending level. With the default table,
        // level 25 fails against 50 and 30, then matches 20 and gives 2.0. Level 5 matches no
        // entry and falls through to 1.0.
        for(int i = m_RewardMultiplier.Length - 1; i >= 0; --i)
        {
            if (commanderLevel >= m_RewardMultiplier[i].m_CommanderLevel)
            {
                return m_RewardMultiplier[i].m_Multiplier; 
            }
        }
        return 1.0f;
    }

    public int CalcScaledRelicRewards( int inNumRelics, int gameTimeInSeconds )
    {
        if( m_ScaleRewardsEnabled == false ) return inNumRelics;
        // Zero or negative input gives 0, but only when scaling is enabled; the early return above
        // passes negative values through unchanged.
        if( inNumRelics <= 0 ) return 0;

        float colorOffset = m_scaledRewards_IGC_CO;
        float minReward = m_ScaledRewards_IGC_MinR;
        float maxReward = m_ScaledRewards_IGC_MaxR;

        float perc = CalcScaledRewardsPercentage( gameTimeInSeconds, colorOffset, minReward, maxReward );

        // With the defaults, 50 relics over 600 seconds gives about 70.06 percent, so 35.03 rounds
        // to 35.
        float scaledRelics = ( inNumRelics * perc / 100 ); 

        Debug.LogWarning("numRelics = " + inNumRelics.ToString() + 
                           " ScaledRelics = " + Mathf.RoundToInt( scaledRelics ).ToString()
                           + " RewardPercentage = " + perc.ToString("F1"));
        
        return Mathf.RoundToInt( scaledRelics );
    }

    public int CalcScaledXPRewards( int inXP, int gameTimeInSeconds )
    {
        if( m_ScaleRewardsEnabled == false ) return inXP;

        if( inXP <= 0 ) return 0;

        float colorOffset = m_scaledRewards_XP_CO;
        float minReward = m_ScaledRewards_XP_MinR;
        float maxReward = m_ScaledRewards_XP_MaxR;
        float perc = CalcScaledRewardsPercentage( gameTimeInSeconds, colorOffset, minReward, maxReward );

        float scaledXP = ( inXP * perc / 100 );

        Debug.LogWarning("numXP = " + inXP.ToString() + 
                           " ScaledXP = " + Mathf.RoundToInt( scaledXP ).ToString()
                           + " RewardPercentage = " + perc.ToString("F1"));

        // With the XP defaults, 200 XP over 600 seconds gives about 65.38 percent, so 130.77
        // rounds to 131.
        return Mathf.RoundToInt( scaledXP );
    }

    public float CalcScaledXPModifier( int gameTimeInSeconds )
    {
        if( m_ScaleRewardsEnabled == false ) return 1.0f;
      
        float colorOffset = m_scaledRewards_XP_CO;
        float minReward = m_ScaledRewards_XP_MinR;
        float maxReward = m_ScaledRewards_XP_MaxR;
        float perc = CalcScaledRewardsPercentage( gameTimeInSeconds, colorOffset, minReward, maxReward );
        // Returns a fraction rather than a percentage, so 600 seconds with the XP defaults gives
        // about 0.654.
        float rewardModifier = perc / 100;

        Debug.LogWarning("CalcScaledXPModifier = " + rewardModifier.ToString("F3"));
        
        return rewardModifier;
    }

    private float CalcScaledRewardsPercentage( int gameTimeInSeconds, 
                                               float colorOffset, float minReward, float maxReward )
    {
        float scaledPercentage = 0f;
        // Negative times become 0, and times above MaxT are capped so the bonus term below never
        // passes maxReward.
        gameTimeInSeconds = Mathf.Clamp( gameTimeInSeconds, 0, m_ScaledRewards_MaxT );
        float normTime      = gameTimeInSeconds;
        float avgTime       = m_ScaledRewards_AvgT;     // Average Time for scale calcs
        float maxTime       = m_ScaledRewards_MaxT; // Max Allowed for scaling
        
        // Below the offset, the minimum percentage applies flatly. With the XP defaults, 60
        // seconds gives 10.
        if( normTime < colorOffset )
        {
            scaledPercentage = minReward;
        }
        else
        {
            // Rises linearly from minReward at the offset to 100 at avgTime, capped at 100. With
            // the XP defaults, 600 seconds gives (480 / 780) * 90 + 10, about 65.38.
            scaledPercentage = Mathf.Min( 100.0f, // Max of 100 percent
                ( ( normTime - colorOffset) / (avgTime - colorOffset ) * (100.0f - minReward) + minReward) );
        }
                                     
        if( normTime > avgTime )
        {
            // Past the average time, adds up to (maxReward - 100) linearly until maxTime. With the
            // XP defaults, 1350 seconds gives 100 + 0.5 * 50 = 125, and 1800 seconds or more gives
            // 150.
            scaledPercentage += ((normTime - avgTime) / (maxTime - avgTime)) * (maxReward - 100.0f);
        }

        return scaledPercentage;
    }
}

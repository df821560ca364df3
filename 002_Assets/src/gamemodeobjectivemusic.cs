using System;
using WelreLia;
using UnityEngine;
using uLink;

/// <summary>
/// One objective-progress rule that picks music and an optional sting to play when the condition
/// first holds.
/// </summary>
[Serializable]
public class GameModeObjectiveMusic
{
    [UidFilterDropdown(typeof(Objective))]
    public int m_objectiveUid; // The objective UID that influences whether the music should play

    public int m_targetValue; // The value to compare the progress of the objective to

    public enum TriggerWhen
    {
        EqualToTarget,                 // Play the music when the objective value is EQUAL to the target value
        GreaterThanEqualToTarget,      // ...when the objective value is GREATER THAN OR EQUAL TO the target value
        LessThanEqualToTarget          // ...when the objective value is LESS THAN OR EQUAL the target value
    }

    public TriggerWhen m_triggerWhen;

    public string m_musicName; // example name, "FFA_Combat_Loop"
    public string m_stingAudioName; // an event name to post the music sting, "Play_SX_UI_Music_Stinger"  // example event, "FFA_Combat_Sting"

    /// <summary>
    /// Runtime state only; once true, ShouldTrigger always returns false.
    /// </summary>
    public bool HasTriggered
    {
        get;
        set;
    }

    /// <summary>
    /// E.g. with target 3 and GreaterThanEqualToTarget, values 3 and 5 trigger while 2 does not.
    /// </summary>
    public bool ShouldTrigger(int a_value)
    {
        if (!HasTriggered)
        {
            switch (m_triggerWhen)
            {
                case TriggerWhen.EqualToTarget:
                    return a_value == m_targetValue;

                case TriggerWhen.GreaterThanEqualToTarget:
                    return a_value >= m_targetValue;

                case TriggerWhen.LessThanEqualToTarget:
                    return a_value <= m_targetValue;

                // Unknown enum values never trigger.
                default:
                    break;
            }
        }

        return false;
    }
}

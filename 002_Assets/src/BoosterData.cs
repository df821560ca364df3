using UnityEngine;

[System.Serializable]
public class BoosterData : ConsumableData
{
    public enum Category
    {
        Offensive,
        Defensive,
        Utility
    }

    public Category category;
    /// <summary>
    /// Zero means no time limit; a running buff whose remaining time differs from this value is
    /// still accepted.
    /// </summary>
    public float activeDuration;  //If zero then they have an indefinite length. If the config duration and the remaining duration of the connect-time buff differ, then it got added at that point, so accept it.

    public AbilityCategory GetAbilityCategory()
    {
        // Maps the booster category onto the shared AbilityCategory; any value outside the three
        // categories becomes None.
        if (category == Category.Defensive)
        {
            return AbilityCategory.Defensive;
        }
        else if (category == Category.Offensive)
        {
            return AbilityCategory.Offensive;
        }
        else if (category == Category.Utility)
        {
            return AbilityCategory.Utility;
        }
        else
        {
            return AbilityCategory.None;
        }
    }
}

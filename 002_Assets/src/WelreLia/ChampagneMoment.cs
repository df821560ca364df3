/*
 * Identifies 40 highlight moments with consecutive Int32 values from 822870017 to 822870056.
 * Single events such as DoubleKill, FirstBlood and Revenge sit between the streak groups.
 */
using System;

namespace WelreLia
{
  public enum ChampagneMoment : Int32
  {
    /// <summary>
    /// Each streak group lists Tier1, Tier2, Tier3 and X as four consecutive values, so Tier1 + 2
    /// is Tier3. For example, 822870017 + 2 = 822870019 gives KillStreak_Tier3.
    /// </summary>
    KillStreak_Tier1 = 822870017,
    KillStreak_Tier2 = 822870018,
    KillStreak_Tier3 = 822870019,
    KillStreak_X = 822870020,
    AssistStreak_Tier1 = 822870021,
    AssistStreak_Tier2 = 822870022,
    AssistStreak_Tier3 = 822870023,
    AssistStreak_X = 822870024,
    DoubleKill = 822870025,
    TripleKill = 822870026,
    MultiKill = 822870027,
    EscapeArtist = 822870028,
    Saviour = 822870029,
    Domination = 822870030,
    FirstBlood = 822870031,
    HealingStreak_Tier1 = 822870032,
    HealingStreak_Tier2 = 822870033,
    HealingStreak_Tier3 = 822870034,
    HealingStreak_X = 822870035,
    DamageStreak_Tier1 = 822870036,
    DamageStreak_Tier2 = 822870037,
    DamageStreak_Tier3 = 822870038,
    DamageStreak_X = 822870039,
    ScoreStreak_Tier1 = 822870040,
    ScoreStreak_Tier2 = 822870041,
    ScoreStreak_Tier3 = 822870042,
    ScoreStreak_X = 822870043,
    Cleanser_Tier1 = 822870044,
    Cleanser_Tier2 = 822870045,
    Cleanser_Tier3 = 822870046,
    Cleanser_X = 822870047,
    Revenge = 822870048,
    CapturePoint_Tier1 = 822870049,
    CapturePoint_Tier2 = 822870050,
    CapturePoint_Tier3 = 822870051,
    CapturePoint_X = 822870052,
    PointDefender_Tier1 = 822870053,
    PointDefender_Tier2 = 822870054,
    PointDefender_Tier3 = 822870055,
    PointDefender_X = 822870056,
  }
}

/*
 * Names each achievement with a fixed Int32 value. The 45 members run without gaps from 823132161
 * (SupremeCommander) to 823132205 (FirstSpark), so the value order matches the declaration order.
 */
using System;

namespace WelreLia
{
  /// <summary>
  /// No member equals zero, so default(Achievement) or an unset field holds 0, which matches no
  /// name. Casting any integer outside 823132161 to 823132205 gives a value that Enum.IsDefined
  /// rejects.
  /// </summary>
  public enum Achievement : Int32
  {
    SupremeCommander = 823132161,
    ArmyOfMe = 823132162,
    ResourceManager = 823132163,
    OverAchiever = 823132164,
    WelcomeCommander = 823132165,
    CoreCommander = 823132166,
    WhoIsAPrettyBotThen = 823132167,
    Crafty = 823132168,
    Consumption = 823132169,
    GrandMiner = 823132170,
    ALittleMaintenanceGoesALongWay = 823132171,
    ThereIsAMeInTeam = 823132172,
    BigSpender = 823132173,
    Upgrade = 823132174,
    SixthDegree = 823132175,
    TDM_Tier1_Played = 823132176,
    PlasmaDamageToShields = 823132177,
    PhysicalDamageToHealth = 823132178,
    Unused = 823132179,
    Unused_2 = 823132180,
    TDM_Tier2_Played = 823132181,
    Level1STechs = 823132182,
    Level2STechs = 823132183,
    OffensiveSTechs = 823132184,
    DefensiveSTechs = 823132185,
    UtilitySTechs = 823132186,
    OffensiveEquipment = 823132187,
    DefensiveEquipment = 823132188,
    UtilityEquipment = 823132189,
    ElectricalDamageToHealthAndShields = 823132190,
    RepairHealthAndShields = 823132191,
    CompletedTier1 = 823132192,
    CompletedTier2 = 823132193,
    CompletedTier3 = 823132194,
    Slayer = 823132195,
    MoneyTalks = 823132196,
    AreYouExperienced = 823132197,
    AnEnergonSavedIsAnEnergonEarned = 823132198,
    MasterMiner = 823132199,
    TogetherWeStand = 823132200,
    FinishThem = 823132201,
    TeamDeathmatcher = 823132202,
    SpareTicket = 823132203,
    TimeToKill = 823132204,
    FirstSpark = 823132205,
  }
}

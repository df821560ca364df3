using System;

namespace WelreLia
{
  /// <summary>
  /// Lists 36 consumables with Int32 values from 807272449 to 807272486. There is one gap, so a
  /// cast integer inside that range is not always a defined member.
  /// </summary>
  public enum Consumable : Int32
  {
    Test001 = 807272449,
    RedDmgRcvdS_all_defensive_short_bot = 807272450,
    AoEDisorient_all_utility_short_bot = 807272451,
    AoEDmg_all_offensive_short_bot = 807272452,
    IncrDmgDltEl_all_offensive_short_bot = 807272453,
    AddICR_all_utility_short_bot = 807272454,
    IncrDmgDlt_all_offensive_short_bot = 807272455,
    IncrDmgDltPl_all_offensive_short_bot = 807272456,
    IncrDmgDltPh_all_offensive_short_bot = 807272457,
    AoEDOT_all_offensive_short_bot = 807272458,
    HOT_all_defensive_short_bot = 807272459,
    Heal_all_defensive_short_bot = 807272460,
    RedDmgRcvd_all_defensive_short_bot = 807272461,
    IncrSpeed_all_utility_short_bot = 807272462,
    RedDmgRcvdH_all_defensive_short_bot = 807272463,
    IncrHealDlt_all_defensive_short_bot = 807272464,
    RedHealRcvd_all_defensive_short_bot = 807272465,
    RmvMIE_all_utility_short_bot = 807272466,
    /// <summary>
    /// Values jump from 807272466 to 807272469 here. Casting 807272467 or 807272468 gives a value
    /// that Enum.IsDefined reports as undefined.
    /// </summary>
    Probe2_all_utility_short_bot = 807272469,
    RepairPack_all_defensive_instant_bot = 807272470,
    Probe3_all_utility_short_bot = 807272471,
    /// <summary>
    /// The five packs are consecutive, so RefinedEnergonPackN equals 807272471 + N. For example,
    /// Pack3 is 807272474.
    /// </summary>
    RefinedEnergonPack1 = 807272472,
    RefinedEnergonPack2 = 807272473,
    RefinedEnergonPack3 = 807272474,
    RefinedEnergonPack4 = 807272475,
    RefinedEnergonPack5 = 807272476,
    /// <summary>
    /// The ten Revive members run consecutively from 807272477 to 807272486, the last value in the
    /// enum.
    /// </summary>
    Revive_all_defensive_instant_bot = 807272477,
    Revive_all_defensive_instant_bot1_4 = 807272478,
    Revive_all_defensive_instant_bot5_10 = 807272479,
    Revive_all_defensive_instant_bot11_14 = 807272480,
    Revive_all_defensive_instant_bot15_20 = 807272481,
    Revive_all_defensive_instant_bot21_24 = 807272482,
    Revive_all_defensive_instant_bot25_30 = 807272483,
    Revive_all_defensive_instant_bot31_34 = 807272484,
    Revive_all_defensive_instant_bot35_49 = 807272485,
    Revive_all_defensive_instant_bot50 = 807272486,
  }
}

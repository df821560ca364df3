using System;

namespace WelreLia
{
  /// <summary>
  /// Identifies 21 boosters by consecutive Int32 values from 807665665 to 807665685.
  /// </summary>
  public enum Booster : Int32
  {
    /// <summary>
    /// The members form three groups of seven, in the order long, 1h and 31d, and each group lists
    /// the same seven effects in the same order. The same effect in the next group is therefore 7
    /// higher: 807665665 + 7 = 807665672 gives RedDmgRcvd_all_defensive_1h_commander.
    /// </summary>
    RedDmgRcvd_all_defensive_long_commander = 807665665,
    RedDmgRcvdS_all_defensive_long_commander = 807665666,
    RedDmgRcvdH_all_defensive_long_commander = 807665667,
    IncrDmgDlt_all_offensive_long_commander = 807665668,
    IncrDmgDltEl_all_offensive_long_commander = 807665669,
    IncrDmgDltPh_all_offensive_long_commander = 807665670,
    IncrDmgDltPl_all_offensive_long_commander = 807665671,
    RedDmgRcvd_all_defensive_1h_commander = 807665672,
    RedDmgRcvdS_all_defensive_1h_commander = 807665673,
    RedDmgRcvdH_all_defensive_1h_commander = 807665674,
    IncrDmgDlt_all_offensive_1h_commander = 807665675,
    IncrDmgDltEl_all_offensive_1h_commander = 807665676,
    IncrDmgDltPh_all_offensive_1h_commander = 807665677,
    IncrDmgDltPl_all_offensive_1h_commander = 807665678,
    RedDmgRcvd_all_defensive_31d_commander = 807665679,
    RedDmgRcvdS_all_defensive_31d_commander = 807665680,
    RedDmgRcvdH_all_defensive_31d_commander = 807665681,
    IncrDmgDlt_all_offensive_31d_commander = 807665682,
    IncrDmgDltEl_all_offensive_31d_commander = 807665683,
    IncrDmgDltPh_all_offensive_31d_commander = 807665684,
    IncrDmgDltPl_all_offensive_31d_commander = 807665685,
  }
}

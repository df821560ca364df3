using System;

namespace WelreLia
{
  /// <summary>
  /// Names 19 consumable effects with Int32 values from 807927809 to 807927828. The values are
  /// consecutive except for one gap.
  /// </summary>
  public enum Consumable_Effects : Int32
  {
    Cons_CablingBarrier = 807927809,
    Cons_CircuitScrambler = 807927810,
    Cons_DischargeFuse = 807927811,
    Cons_ElectronField = 807927812,
    Cons_EnergonCharger = 807927813,
    Cons_FissionRerouter = 807927814,
    Cons_ForgeRerouter = 807927815,
    Cons_MagneticRerouter = 807927816,
    Cons_NaniteVent = 807927817,
    Cons_PositronicInterlink = 807927818,
    Cons_RepairInterlink = 807927819,
    Cons_RheaniumBarrier = 807927820,
    Cons_ServoDamper = 807927821,
    Cons_SparkBarrier = 807927822,
    Cons_SparkCoilInterlink = 807927823,
    Cons_ElectronRerouter = 807927824,
    Cons_StabilizingResistor = 807927825,
    /// <summary>
    /// The value 807927826 is skipped, so Cons_ElectronField_RedHealing is 807927827. The last two
    /// members sit one higher than their position from the base would give.
    /// </summary>
    Cons_ElectronField_RedHealing = 807927827,
    Cons_NaniteVent_DOT = 807927828,
  }
}

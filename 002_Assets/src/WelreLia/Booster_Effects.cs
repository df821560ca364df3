/*
 * Assigns the seven booster effects consecutive Int32 values from 808058881 to 808058887, and none
 * of them is zero.
 */
using System;

namespace WelreLia
{
  public enum Booster_Effects : Int32
  {
    Booster_CircuitrySequencer = 808058881,
    Booster_CohesionSequencer = 808058882,
    Booster_FusionSequencer = 808058883,
    Booster_MitigationImplant = 808058884,
    Booster_ModulationImplant = 808058885,
    Booster_PositronicImplant = 808058886,
    Booster_PowerPlantSequencer = 808058887,
  }
}

/*
 * Identifies bot stats with Int32 values. None is 0 and so equals default(BotStatId). The ten
 * stats run from 805961729 to 805961738.
 */
using System;

namespace WelreLia
{
  public enum BotStatId : Int32
  {
    None = 0,
    Physical = 805961729,
    Electrical = 805961730,
    Plasma = 805961731,
    Healing = 805961732,
    Spark = 805961733,
    Charge = 805961734,
    Resistance = 805961735,
    Regeneration = 805961736,
    RobotSpeed = 805961737,
    Critical = 805961738,
  }
}

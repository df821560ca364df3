/*
 * Lists twelve bot classes as consecutive Int32 values from 815529985 to 815529996.
 */
using System;

namespace WelreLia
{
  public enum BotClasses : Int32
  {
    /// <summary>
    /// Default is 815529985, so default(BotClasses) is 0 and not Default.
    /// </summary>
    Default = 815529985,
    Hybrid = 815529986,
    SustainedDPS = 815529987,
    BurstDPS = 815529988,
    GlassCannonDPS = 815529989,
    Tank = 815529990,
    Support = 815529991,
    SustainedHealer = 815529992,
    BurstHealer = 815529993,
    DedicatedHealer = 815529994,
    HealerTank = 815529995,
    Controller = 815529996,
  }
}

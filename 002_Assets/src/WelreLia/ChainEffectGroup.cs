using System;

namespace WelreLia
{
  /// <summary>
  /// Reuses the member names of ChainEffect with its own values, 810942465 to 810942474. Casting a
  /// ChainEffect to this type by number therefore never lands on the member with the same name.
  /// </summary>
  public enum ChainEffectGroup : Int32
  {
    Reference01 = 810942465,
    Reference02 = 810942466,
    Reference03 = 810942467,
    Reference04 = 810942468,
    Reference05 = 810942469,
    Reference06 = 810942470,
    Reference07 = 810942471,
    Reference08 = 810942472,
    Reference09 = 810942473,
    Reference10 = 810942474,
  }
}

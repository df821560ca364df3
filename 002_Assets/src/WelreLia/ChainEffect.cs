using System;

namespace WelreLia
{
  /// <summary>
  /// Ten identifiers, Reference01 to Reference10, take consecutive values from 810811393 to
  /// 810811402.
  /// </summary>
  public enum ChainEffect : Int32
  {
    Reference01 = 810811393,
    Reference02 = 810811394,
    Reference03 = 810811395,
    Reference04 = 810811396,
    Reference05 = 810811397,
    Reference06 = 810811398,
    Reference07 = 810811399,
    Reference08 = 810811400,
    Reference09 = 810811401,
    Reference10 = 810811402,
  }
}

/*
 * Ten effect ids numbered consecutively, from Reference01 at 811728897 to Reference10 at
 * 811728906.
 */
namespace WelreLia
{
  public enum VFXEffectID
  {
    Reference01 = 811728897,
    Reference02 = 811728898,
    Reference03 = 811728899,
    Reference04 = 811728900,
    Reference05 = 811728901,
    Reference06 = 811728902,
    Reference07 = 811728903,
    Reference08 = 811728904,
    Reference09 = 811728905,
    Reference10 = 811728906
  }
}

/*
 * Integer limit choices numbered 0 to 5 in the declared order, with Default at 0.
 */
namespace TriggerProperties
{
  public enum PropertyNumberLimiter
  {
    Default,
    Byte,
    Short,
    UnsignedShort,
    Int,
    UnsignedInt
  }
}

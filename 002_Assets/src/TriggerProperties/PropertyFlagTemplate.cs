/*
 * Power-of-two flags where Default is 0 and sets none of them. For example, NoLabel combined with
 * HexNumber gives 12.
 */
namespace TriggerProperties
{
  [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
  public enum PropertyFlagTemplate
  {
    Default = 0,
    SingleLine = 1,
    MultiLine = 2,
    NoLabel = 4,
    HexNumber = 8
  }
}

/*
 * Two rendering choices, where Default is 0 and is therefore what an unset value holds.
 */
namespace TriggerProperties
{
  public enum PropertyRendering
  {
    Default,
    Slider
  }
}

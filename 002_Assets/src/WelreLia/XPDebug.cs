/*
 * A single id, DebugXPValue, which is set to 820510721.
 */
namespace WelreLia
{
  public enum XPDebug
  {
    DebugXPValue = 820510721
  }
}

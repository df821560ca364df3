/*
 * Two consecutive ids, with Craft at 810024961 and Refine one above it.
 */
namespace WelreLia
{
  public enum XPLab
  {
    Craft = 810024961,
    Refine = 810024962
  }
}

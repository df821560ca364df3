/*
 * The signs match TimelineReversalMode: -1 pairs with reverse, 1 with forward, and 0 is the
 * default.
 */
namespace Timelines
{
  public enum TimelineDisablingMode
  {
    DisableAfterReverse = -1,
    DoNotDisable = 0,
    DisableAfterForward = 1
  }
}

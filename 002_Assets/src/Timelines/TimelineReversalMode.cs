/*
 * Direction is stored as a sign: -1 reverses, 1 goes forward, and Toggle at 0 is the default.
 */
namespace Timelines
{
  public enum TimelineReversalMode
  {
    Reverse = -1,
    Toggle = 0,
    Forward = 1,
  }
}

/*
 * Five power-of-two flags that can be combined. For example, BLOCKED_BY_RULES together with
 * BLOCKED_BY_MATCHMAKING gives 9.
 */
namespace Robocade
{
  [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
  internal enum RobocadeStatusAwaitingReason
  {
    BLOCKED_BY_RULES = 1,
    BLOCKED_BY_GROUPING_SERVER = 2,
    BLOCKED_BY_INSTANCE_SWITCH = 4,
    BLOCKED_BY_MATCHMAKING = 8,
    NOT_CONNECTED_TO_GROUPING_SERVER = 16
  }
}

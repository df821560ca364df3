/*
 * Each value is a power of two, so several blocking states can be held in one value.
 */
namespace Grouping
{
  [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
  internal enum AwaitingGroupForBattleStatus
  {
    BLOCKED_BY_INSTANCE_SWITCH = 1,
    BLOCKED_BY_CHALLENGE_IN_PROGRESS = 2,
    BLOCKED_BY_INSTANCES_LOCKED = 4
  }
}

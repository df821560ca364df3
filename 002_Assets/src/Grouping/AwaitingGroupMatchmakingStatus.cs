/*
 * Each of the six values is a power of two, so any mix of blocking states fits in one value. With
 * all six set, the value is 63.
 */
namespace Grouping
{
  [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
  internal enum AwaitingGroupMatchmakingStatus
  {
    BLOCKED_BY_INSTANCE_SWITCH = 1,
    BLOCKED_AS_GROUP_NON_LEADER = 2,
    BLOCKED_BY_MEMBER_GAMEMODE = 4,
    MATCHMAKING_UNAVAILABLE = 8,
    BLOCKED_BY_CHALLENGE_IN_PROGRESS = 16,
    BLOCKED_BY_INSTANCES_LOCKED = 32
  }
}

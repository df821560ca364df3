/*
 * The single flag sits at 1, and a value of 0 carries no flag.
 */
namespace Grouping
{
  [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
  internal enum AwaitingGroupReadyStatus
  {
    BLOCKED_AS_GROUP_NON_LEADER = 1
  }
}

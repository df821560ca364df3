/*
 * Each value is a distinct power of two, so several blocking reasons can be combined in one value.
 */
namespace BotSwitching
{
  [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
  internal enum SwitchBotWithoutDeathReason
  {
    BLOCKED_BY_CHALLENGE_IN_PROGRESS = 1,
    BLOCKED_BY_MATCHMAKING = 2,
    BLOCKED_BY_RULES = 4
  }
}

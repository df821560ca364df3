/*
 * Two power-of-two flags, so with both set the value is 3.
 */
namespace Robocade
{
  [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
  internal enum BotSkillLevelChangeRejectionReason
  {
    BLOCKED_BY_RULES = 1,
    BLOCKED_BY_MATCHMAKING = 2
  }
}

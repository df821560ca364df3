/*
 * Two daily bonus ids that are consecutive, at 825884673 and 825884674.
 */
namespace WelreLia
{
  public enum XPDailyBonus
  {
    FirstWinLowerCommanderLevel = 825884673,
    FirstWinHigherCommanderLevel = 825884674
  }
}

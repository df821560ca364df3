/*
 * Three consecutive mission XP ids, starting at 810287105.
 */
namespace WelreLia
{
  public enum XPMission
  {
    DeepScanCompletion = 810287105,
    DeepScanBonus = 810287106,
    TerrorconKingCompletion = 810287107
  }
}

/*
 * Five consecutive ids for energon XP events, starting at 809238529.
 */
namespace WelreLia
{
  public enum XPEnergon
  {
    MineEnergon = 809238529,
    DestroyEnergonDevice = 809238530,
    ActivateEnergonTurret = 809238531,
    ActivateEnergonMedbay = 809238532,
    ActivateEnergonShield = 809238533
  }
}

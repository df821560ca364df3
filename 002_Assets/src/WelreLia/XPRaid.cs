/*
 * Two attacker ids followed by one defender id, consecutive from 810156033.
 */
namespace WelreLia
{
  public enum XPRaid
  {
    AttackerFillDepositPoint = 810156033,
    AttackerDepositEnergon = 810156034,
    DefenderDestroyDepositPoint = 810156035
  }
}

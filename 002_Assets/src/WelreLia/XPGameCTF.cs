/*
 * Win, Draw and Lose take the first three consecutive ids, and FlagCapture takes the fourth.
 */
namespace WelreLia
{
  public enum XPGameCTF
  {
    Win = 809369601,
    Draw = 809369602,
    Lose = 809369603,
    FlagCapture = 809369604
  }
}

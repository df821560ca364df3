/*
 * Nine consecutive ids: the plain outcomes come first, then the same three outcomes for T1 and
 * then for T2.
 */
namespace WelreLia
{
  public enum XPGameTDM
  {
    Win = 809631745,
    Draw = 809631746,
    Lose = 809631747,
    T1_Win = 809631748,
    T1_Draw = 809631749,
    T1_Lose = 809631750,
    T2_Win = 809631751,
    T2_Draw = 809631752,
    T2_Lose = 809631753
  }
}

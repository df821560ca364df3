/*
 * The outcomes come first, followed by the bomb and cannon events, with each value one above the
 * last.
 */
namespace WelreLia
{
  public enum XPGameEnergonRush
  {
    Win = 809893889,
    Draw = 809893890,
    Lose = 809893891,
    BombCapture = 809893892,
    PhotoCannonHit = 809893893
  }
}

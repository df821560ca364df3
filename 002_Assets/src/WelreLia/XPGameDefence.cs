/*
 * The outcome ids Win, Draw and Lose come first, and the extractor events follow consecutively.
 */
namespace WelreLia
{
  public enum XPGameDefence
  {
    Win = 809762817,
    Draw = 809762818,
    Lose = 809762819,
    BuildExtractor = 809762820,
    DestroyExtractor = 809762821
  }
}

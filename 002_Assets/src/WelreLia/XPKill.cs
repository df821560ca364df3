/*
 * The values skip 809107458: Player is 809107457 and TerrorconGrunt is 809107459.
 */
namespace WelreLia
{
  public enum XPKill
  {
    Player = 809107457,
    TerrorconGrunt = 809107459,
    TerrorconScreamer = 809107460,
    TerrorconHulk = 809107461
  }
}

/*
 * Win, Draw, Lose, Milestone and ControlPointKills, with each value one above the previous.
 */
namespace WelreLia
{
  public enum XPGameKotH
  {
    Win = 809500673,
    Draw = 809500674,
    Lose = 809500675,
    Milestone = 809500676,
    ControlPointKills = 809500677
  }
}

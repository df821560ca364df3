/*
 * Three consecutive ids starting at 814481409, covering two completions followed by one bonus.
 */
namespace WelreLia
{
  public enum XPTutorial
  {
    GoToTheBaseCompletion = 814481409,
    CombatBasicCompletion = 814481410,
    CombatBasicBonus = 814481411
  }
}

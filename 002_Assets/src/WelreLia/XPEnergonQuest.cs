/*
 * Ten consecutive ids starting at 814219265. Five objective completions come first, then the boss
 * and miniboss kills, then the three EQ_ kills.
 */
namespace WelreLia
{
  public enum XPEnergonQuest
  {
    MiningObjectiveComplete = 814219265,
    WavesObjectiveComplete = 814219266,
    MinibossObjectiveComplete = 814219267,
    BossObjectiveComplete = 814219268,
    GeneratorsObjectiveComplete = 814219269,
    BossKill = 814219270,
    MinibossKill = 814219271,
    EQ_Grunt_Kill = 814219272,
    EQ_Screamer_Kill = 814219273,
    EQ_Hulk_Kill = 814219274
  }
}

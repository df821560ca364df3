/*
 * Fixed numeric ids for upgrades. The five storage tiers and then the four founder tiers run
 * consecutively from 823525377 to 823525385.
 */
namespace WelreLia
{
  public enum Upgrades
  {
    EnergonStorage1_all_expansion_perm_commander = 823525377,
    EnergonStorage2_all_expansion_perm_commander = 823525378,
    EnergonStorage3_all_expansion_perm_commander = 823525379,
    EnergonStorage4_all_expansion_perm_commander = 823525380,
    EnergonStorage5_all_expansion_perm_commander = 823525381,
    /// <summary>
    /// The founder entries continue the same run with no gap.
    /// </summary>
    FounderBronze = 823525382,
    FounderSilver = 823525383,
    FounderGold = 823525384,
    FounderCybernite = 823525385
  }
}

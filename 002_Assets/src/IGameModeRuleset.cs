global using RuleSet = IGameModeRuleset;
// SKELETON
public interface IGameModeRuleset
{
}

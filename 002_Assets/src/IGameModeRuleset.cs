// SKELETON
public interface IGameModeRuleset
{
}

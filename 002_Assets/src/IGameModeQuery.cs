// SKELETON
public interface IGameModeQuery
{
}

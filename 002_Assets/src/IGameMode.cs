// SKELETON
public interface IGameMode
{
}

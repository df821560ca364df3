// SKELETON
public interface IGameInitialisable
{
}

/// <summary>A component set up when the game mode starts.</summary>
public interface IGameInitialisable
{
}

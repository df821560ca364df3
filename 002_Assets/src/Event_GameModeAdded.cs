/// <summary>The battle map shows a game mode (sent once for each mode of its locations).</summary>
public class Event_GameModeAdded : TUUIEvent
{
	public IGameMode mode;
}

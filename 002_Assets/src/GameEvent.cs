/// <summary>Base of the game's UI events sent on the event bus.</summary>
public class GameEvent : TUUIEvent
{
}

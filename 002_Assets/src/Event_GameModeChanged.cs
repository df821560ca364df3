/// <summary>Raised when the selected game-mode ruleset changes; null means all of them.</summary>
public class Event_GameModeChanged : TUUIEvent
{
    public IGameModeRuleset ruleset;
}

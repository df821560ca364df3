global using IgnorePlayerRequestEvent = AddIgnoreEvent;
/// <summary>Asks the friends list to put a player on the ignore list.</summary>
public class AddIgnoreEvent : TUUIEvent
{
    public string playerName;
}

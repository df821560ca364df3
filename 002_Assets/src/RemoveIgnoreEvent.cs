/// <summary>Asks the friends list to take a player off the ignore list.</summary>
public class RemoveIgnoreEvent : TUUIEvent
{
    public string playerName;
}

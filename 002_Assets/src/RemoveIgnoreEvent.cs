/// <summary>Asks the friends list to take a player off the ignore list.</summary>
public class RemoveIgnoreEvent : Cueb
{
    public string playerName;
}

/// <summary>Asks the friends list to remove a friend.</summary>
public class RemoveFriendEvent : TUUIEvent
{
    public string playerName;
}

global using AddFriendRequestEvent = AddFriendEvent;
/// <summary>Asks the friends list to send a friend request to a player.</summary>
public class AddFriendEvent : TUUIEvent
{
    public string playerName;
}

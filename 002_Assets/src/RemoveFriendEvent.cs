/// <summary>Asks the friends list to remove a friend.</summary>
public class RemoveFriendEvent : Cueb
{
    public string playerName;
}

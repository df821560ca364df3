/// <summary>The player's answer to the last friend invitation.</summary>
public class LastFriendInviteEvent : Cueb
{
    public bool accepted;
}

/// <summary>The player's answer to the last friend invitation.</summary>
public class LastFriendInviteEvent : TUUIEvent
{
    public bool accepted;
}

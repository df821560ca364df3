/// <summary>Toast asking the player to accept a friend invitation.</summary>
public class TUEventFriendListInviteToastPopUp : Assets.Scripts.Game.Events.Systems.Cfhb
{
    public UIFriendsList friendsList;
    public string inviter;
}

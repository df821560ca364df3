/// <summary>Toast asking the player to accept a group invitation.</summary>
public class TUEventGroupInviteToastPopUp : Assets.Scripts.Game.Events.Systems.TUEventToastPopUp
{
    public GroupingUserClient groupingUser;
    public string inviter;
}

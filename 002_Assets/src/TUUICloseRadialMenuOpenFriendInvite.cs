/// <summary>Closes the player radial menu and opens the friend invite for the named player.</summary>
public class TUUICloseRadialMenuOpenFriendInvite : TUUIEvent
{
    public string playerName;
}

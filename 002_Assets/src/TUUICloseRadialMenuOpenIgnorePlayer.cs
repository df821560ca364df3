/// <summary>Closes the player radial menu and opens the ignore prompt for the named player.</summary>
public class TUUICloseRadialMenuOpenIgnorePlayer : TUUIEvent
{
    public string playerName;
}

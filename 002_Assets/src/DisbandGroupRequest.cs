/// <summary>Asks the grouping window to disband the player's group.</summary>
public class DisbandGroupRequest : TUUIEvent
{
}

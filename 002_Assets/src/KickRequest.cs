/// <summary>Asks the grouping window to kick the member in a slot (1-based).</summary>
public class KickRequest : TUUIEvent
{
    public int slot;
}

/// <summary>Asks the grouping window to leave the group.</summary>
public class LeaveRequest : TUUIEvent
{
}

/// <summary>The grouping panel refreshed its members and invitations.</summary>
public class RefreshEvent : TUUIEvent
{
}

/// <summary>The answer to a group invitation arrived.</summary>
public class InviteResultGroupResultEvent : TUUIEvent
{
}

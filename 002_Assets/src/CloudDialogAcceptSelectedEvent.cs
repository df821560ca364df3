/// <summary>The player's answer to the last group invitation dialog.</summary>
public class CloudDialogAcceptSelectedEvent : TUUIEvent
{
    public bool accepted;
}

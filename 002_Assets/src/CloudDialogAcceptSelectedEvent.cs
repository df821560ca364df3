/// <summary>The player's answer to the last group invitation dialog.</summary>
public class CloudDialogAcceptSelectedEvent : Cueb
{
    public bool accepted;
}

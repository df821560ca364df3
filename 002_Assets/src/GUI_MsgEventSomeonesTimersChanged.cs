/// <summary>A player's status timers changed (the local player's, or anyone's state).</summary>
public class GUI_MsgEventSomeonesTimersChanged : Cueb
{
}

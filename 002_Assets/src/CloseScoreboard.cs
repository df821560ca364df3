/// <summary>
/// Sent by the HUD when the scoreboard (the results screen) is opened or closed.
/// </summary>
public class CloseScoreboard : GameEvent
{
}

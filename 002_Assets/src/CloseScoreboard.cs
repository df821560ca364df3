/// <summary>
/// Sent by the HUD when the scoreboard (the results screen) is closed.
/// </summary>
public class CloseScoreboard : GameEvent
{
}

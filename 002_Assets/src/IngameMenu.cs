/// <summary>
/// The in-game menu's events.
/// </summary>
public static class IngameMenu
{
    /// <summary>Asks for the in-game menu to be shown or hidden.</summary>
    public class ToggleIngameMenu : GameEvent
    {
        public bool show;
    }
}

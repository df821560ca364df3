/// <summary>
/// Copies a configured lives count onto the game mode when it is applied.
/// </summary>
public class EventsModification : GameModeModification
{
    public int lives;

    public override string Suffix
    {
        get { return "Events_Version"; }
    }

    public override bool IsMultipleModificationsSupported
    {
        get { return false; }
    }

    public override bool IsSameTypeModificationsSupported
    {
        get { return false; }
    }

    public override bool IsModificationEnabledByDefault
    {
        // Apply combines this with AND, so applying it makes the mode disabled by default.
        get { return false; }
    }

    protected override void OnApply()
    {
        gameMode.lives = lives;
    }
}

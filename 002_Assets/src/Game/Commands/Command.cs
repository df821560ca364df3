namespace Game.Commands
{
    /// <summary>Base of the admin commands (the progression commands derive from it).</summary>
    public abstract class Command
    {
    }
}

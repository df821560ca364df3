namespace Game.Commands
{
    /// <summary>Where a command was given; its syntax text can differ by source.</summary>
    public enum CommandSource
    {
        Server,
    }
}

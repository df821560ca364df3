namespace Logging
{
    /// <summary>
    /// How much of a log category is shown: a category set to a level shows messages of that level
    /// and of every lower (more severe) one. None shows nothing.
    /// </summary>
    public enum LogLevel
    {
        None = 0,
        Error = 1,
        Warning = 2,
        Info = 3,
        Debug = 4,
        INFO = Info,
    }
}

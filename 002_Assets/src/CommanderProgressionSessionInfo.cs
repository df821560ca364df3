using Game.Progression.Session;
using WelreLia;

/// <summary>
/// The commander's session summary: a session info without a bot, which holds the bots'
/// summaries once CopyDataFrom has read a container.
/// </summary>
public class CommanderProgressionSessionInfo : ProgressionSessionInfo
{
    public CommanderProgressionSessionInfo() : base(default(Bot))
    {
    }
}

using UnityEngine;

/// <summary>
/// The in-game debug console: where command results are printed, and who may run cheat commands.
/// </summary>
public static class DebugConsole
{
    public enum MessageType
    {
        OUTPUT,
    }

    public static void Log(object message, MessageType type = MessageType.OUTPUT)
    {
        Debug.Log(message == null ? "null" : message.ToString());
    }

    public static void LogFormat(string format, params object[] args)
    {
        Log(string.Format(format, args));
    }

    /// <summary>
    /// No player of a client is an admin: cheat commands run only where the server runs them.
    /// </summary>
    public static bool IsAdmin(uLink.NetworkPlayer player)
    {
        return false;
    }
}

/// <summary>
/// Prints a message of a given severity (LogSeverity) to the log, with the object it is about as the
/// log entry's context.
/// </summary>
public static class ContextLogger
{
    public static void Print(string message, LogSeverity level, UnityEngine.Object context)
    {
        switch (level)
        {
            case LogSeverity.Error:
                UnityEngine.Debug.LogError(message, context);
                break;
            case LogSeverity.Warning:
                UnityEngine.Debug.LogWarning(message, context);
                break;
            default:
                UnityEngine.Debug.Log(message, context);
                break;
        }
    }
}

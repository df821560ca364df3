/// <summary>
/// Prints a message of a given severity (Cidb) to the log, with the object it is about as the
/// log entry's context.
/// </summary>
public static class Cjdb
{
    public static void Print(string message, Cidb level, UnityEngine.Object context)
    {
        switch (level)
        {
            case Cidb.Error:
                UnityEngine.Debug.LogError(message, context);
                break;
            case Cidb.Warning:
                UnityEngine.Debug.LogWarning(message, context);
                break;
            default:
                UnityEngine.Debug.Log(message, context);
                break;
        }
    }
}

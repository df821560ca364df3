public static class CoroutineExtensions
{
    /// <summary>
    /// The result depends entirely on CoroutineTracker having recorded this coroutine.
    /// </summary>
    public static bool IsDone(this UnityEngine.Coroutine coroutine)
    {
        return CoroutineTracker.IsDone(coroutine);
    } // method IsDone
} // class CoroutineExtensions

/// <summary>
/// Holds one shared zero-length array per element type for reuse.
/// </summary>
public static class Empty<T> {
    public static readonly T[] Array = new T[0];
}

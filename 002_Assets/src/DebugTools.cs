using System;

public static class DebugTools
{
    /// <summary>A field shown by the debug tools.</summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class DebugFieldAttribute : Attribute
    {
    }
}

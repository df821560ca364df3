using System;

public static class ObjectiveList
{
    /// <summary>A field holding an id from the objective list.</summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class ObjectiveIdAttribute : Attribute
    {
    }
}

using System;

/// <summary>A string field holding a resource path; the number is the path kind.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class ResourcePathAttribute : Attribute
{
    public ResourcePathAttribute(int value)
    {
        Value = value;
    }

    public int Value { get; private set; }
}

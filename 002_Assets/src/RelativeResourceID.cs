using System;

/// <summary>A field holding a resource id relative to a base; the number is the base.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class RelativeResourceIDAttribute : Attribute
{
    public RelativeResourceIDAttribute(int value)
    {
        Value = value;
    }

    public int Value { get; private set; }
}

using System;

/// <summary>An array field shown as a clickable list; the number is the list style.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class ClickableListAttribute : Attribute
{
    public ClickableListAttribute(int value)
    {
        Value = value;
    }

    public int Value { get; private set; }
}

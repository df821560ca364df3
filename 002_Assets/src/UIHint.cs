using System;

/// <summary>A hint shown with the field in the inspector, and whether the field is shown at all.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class UIHintAttribute : Attribute
{
    public UIHintAttribute(string hint, bool visible)
    {
        Hint = hint;
        Visible = visible;
    }

    public string Hint { get; private set; }

    public bool Visible { get; private set; }
}

using System;

/// <summary>A field that must be given a value; Level says how a missing value is reported.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class RequiredValueAttribute : Attribute
{
    public RequiredValueAttribute(ErrorLevel level)
    {
        Level = level;
    }

    public ErrorLevel Level { get; private set; }
}

using System;

/// <summary>The asset group (loading group) a field's asset belongs to.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class AssetGroupAttribute : Attribute
{
    public AssetGroupAttribute(int value)
    {
        Value = value;
    }

    public int Value { get; private set; }
}

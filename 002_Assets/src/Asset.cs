using System;

/// <summary>A field holding an asset; the number is the asset group.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class AssetAttribute : Attribute
{
    public AssetAttribute(int value)
    {
        Value = value;
    }

    public int Value { get; private set; }
}

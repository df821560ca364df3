using System;

/// <summary>A field an asset can be dragged onto; the number is the asset group.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class DraggableAttribute : Attribute
{
    public DraggableAttribute(int value)
    {
        Value = value;
    }

    public int Value { get; private set; }
}

using System;

/// <summary>A bit-field enum, or a field of one, and how the inspector shows it.</summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Enum, Inherited = true, AllowMultiple = false)]
public sealed class CmBitfieldEnum : Attribute
{
    public enum Display
    {
        ShowHexAndToggle,
    }

    public CmBitfieldEnum(Display display)
    {
        DisplayMode = display;
    }

    public Display DisplayMode { get; private set; }
}

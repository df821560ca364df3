using System;

/// <summary>A field holding a uid used as a key; the type names its uid section.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class UidKeyAttribute : Attribute
{
    public UidKeyAttribute()
    {
    }

    public UidKeyAttribute(Type sectionType)
    {
        SectionType = sectionType;
    }

    public Type SectionType { get; private set; }
}

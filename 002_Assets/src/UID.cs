using System;

/// <summary>A field holding a uid of the section the type names.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class UIDAttribute : Attribute
{
    public UIDAttribute(Type sectionType)
    {
        SectionType = sectionType;
    }

    public Type SectionType { get; private set; }
}

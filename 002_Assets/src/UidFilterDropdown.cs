using System;

/// <summary>A field picked from a dropdown of the uids of the section the type names.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class UidFilterDropdownAttribute : Attribute
{
    public UidFilterDropdownAttribute(Type sectionType)
    {
        SectionType = sectionType;
    }

    public Type SectionType { get; private set; }
}

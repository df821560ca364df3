using System;

/// <summary>A field identifying a prefab type by a uid of the section the type names.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class GARDEVELPrefabTypeIdentifierAttribute : Attribute
{
    public GARDEVELPrefabTypeIdentifierAttribute(Type sectionType)
    {
        SectionType = sectionType;
    }

    public Type SectionType { get; private set; }
}

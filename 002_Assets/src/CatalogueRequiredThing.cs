using System;

/// <summary>A field holding the uid of a catalogue item that is required; the type names its uid section.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class CatalogueRequiredThingAttribute : Attribute
{
    public CatalogueRequiredThingAttribute()
    {
    }

    public CatalogueRequiredThingAttribute(Type sectionType)
    {
        SectionType = sectionType;
    }

    public Type SectionType { get; private set; }
}

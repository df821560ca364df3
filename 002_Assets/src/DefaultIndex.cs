using System;

/// <summary>An int field holding an index into the uid section the type names.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class DefaultIndexAttribute : Attribute
{
    public DefaultIndexAttribute(Type sectionType)
    {
        SectionType = sectionType;
    }

    public Type SectionType { get; private set; }
}

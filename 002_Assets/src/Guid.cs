using System;

/// <summary>A field holding a guid-like id; the type names the id enum.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class GuidAttribute : Attribute
{
    public GuidAttribute()
    {
    }

    public GuidAttribute(Type idType)
    {
        IdType = idType;
    }

    public Type IdType { get; private set; }
}

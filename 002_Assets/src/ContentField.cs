using System;

/// <summary>Marks a field whose value is content data (an id from the content tables).</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class ContentFieldAttribute : Attribute
{
}

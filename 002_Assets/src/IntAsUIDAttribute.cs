using System;

/// <summary>Marks an int field that holds a uid.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class IntAsUIDAttribute : Attribute
{
}

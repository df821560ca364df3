using System;

/// <summary>Marks a field that holds ids picked from the id tables.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class IdsAttribute : Attribute
{
}

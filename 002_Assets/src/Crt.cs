using System;

/// <summary>Marks a stats field that is counted for the player.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class CrtAttribute : Attribute
{
}

using System;

/// <summary>Marks an int field that holds an objective id encoded with its section.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class EncodedObjectiveIDAttribute : Attribute
{
}

using System;

/// <summary>Marks a field that defines an objective of the level logic.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class ObjectiveDefinitionPropertyAttribute : Attribute
{
}

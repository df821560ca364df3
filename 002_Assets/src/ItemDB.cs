using System;

/// <summary>Marks a field that holds an item uid of the item database.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class ItemDBAttribute : Attribute
{
}

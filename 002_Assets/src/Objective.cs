using System;

/// <summary>Marks a field that holds an objective id.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class Objective : Attribute
{
}

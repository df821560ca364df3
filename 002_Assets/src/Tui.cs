using System;

/// <summary>Marks an animation field shown in the animator's inspector.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class TuiAttribute : Attribute
{
}

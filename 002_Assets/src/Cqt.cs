using System;

/// <summary>Marks a control-state field that is sent to other players.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class CqtAttribute : Attribute
{
}

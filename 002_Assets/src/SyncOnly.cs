using System;

/// <summary>Marks a property that is synced but never saved.</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class SyncOnlyAttribute : Attribute
{
}

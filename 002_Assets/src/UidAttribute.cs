using System;

/// <summary>[Uid]: an int field that holds a uid (the uid enums are in WelreLia).</summary>
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class UidAttribute : Attribute
{
}

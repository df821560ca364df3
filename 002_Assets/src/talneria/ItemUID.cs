global using ItemUID = talneria.ItemUID;
using System;

namespace talneria
{
    /// <summary>Marks a field that holds an item uid.</summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class ItemUID : Attribute
    {
    }
}

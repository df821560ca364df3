using System;

namespace talneria
{
    /// <summary>Marks a field that holds an objective id of the TAS objectives.</summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class TasObjectiveIdAttribute : Attribute
    {
    }
}

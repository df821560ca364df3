using System;

namespace PropertySystem
{
    /// <summary>
    /// On a bool field (bool[] for an array property): the field gates whether the property named
    /// here is sent, as a whole or item by item. The gate itself is not sent.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = false)]
    public sealed class PropertyEnablerAttribute : Attribute
    {
        public PropertyEnablerAttribute(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; private set; }
    }

    /// <summary>A property compared and sent on every sync, not only on full updates.</summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = false)]
    public sealed class InstantPropertyAttribute : Attribute
    {
    }

    /// <summary>A property whose changes do not call the container's overall change handlers.</summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = false)]
    public sealed class InstantChangeAttribute : Attribute
    {
    }

    /// <summary>Marks a versioned collection whose changes are listened for.</summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = false)]
    public sealed class VersionListenerAttribute : Attribute
    {
    }
}

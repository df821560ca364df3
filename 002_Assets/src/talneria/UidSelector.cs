using System;

namespace talneria
{
    /// <summary>A field holding a uid picked from the section the type names (any section when none is given).</summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class UidSelectorAttribute : Attribute
    {
        public UidSelectorAttribute()
        {
        }

        public UidSelectorAttribute(Type sectionType)
        {
            SectionType = sectionType;
        }

        public Type SectionType { get; private set; }
    }
}

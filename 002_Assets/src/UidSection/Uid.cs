using System;

namespace UidSection
{
    /// <summary>A field holding a uid of the section the type names (any section when none is given).</summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class UidAttribute : Attribute
    {
        public UidAttribute()
        {
        }

        public UidAttribute(Type sectionType)
        {
            SectionType = sectionType;
        }

        public Type SectionType { get; private set; }
    }
}

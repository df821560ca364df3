using System;

namespace talneria
{
    /// <summary>Marks a field that holds an objective id; the type names its uid section when given.</summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class Cfk : Attribute
    {
        public Cfk()
        {
        }

        public Cfk(Type sectionType)
        {
            SectionType = sectionType;
        }

        public Type SectionType { get; private set; }
    }
}

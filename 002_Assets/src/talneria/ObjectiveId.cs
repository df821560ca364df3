using System;

namespace talneria
{
    /// <summary>Marks a field that holds an objective id; the type names its uid section when given.</summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class ObjectiveId : Attribute
    {
        public ObjectiveId()
        {
        }

        public ObjectiveId(Type sectionType)
        {
            SectionType = sectionType;
        }

        public Type SectionType { get; private set; }
    }
}

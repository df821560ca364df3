using System;

public static class Consts
{
    /// <summary>An int field that may only be given values of the enum the type names.</summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class AssignableToAttribute : Attribute
    {
        public AssignableToAttribute(Type enumType)
        {
            EnumType = enumType;
        }

        public Type EnumType { get; private set; }
    }
}

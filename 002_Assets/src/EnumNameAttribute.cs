/**
 * Applying this attribute to an enum member allows you to use an alternative serialized name for it.
 */
using System;


[AttributeUsage(AttributeTargets.Field)]
public class EnumNameAttribute : Attribute {
    public readonly string name;

    public EnumNameAttribute(string name) {
        this.name = name;
    }

    /// <summary>
    /// EnumExtensions reads this override as the member's serialized name.
    /// </summary>
    public override string ToString() {
        return name;
    }
}

/*
 * Parses enum values from member names, and maps enum members to and from strings carried by a
 * chosen attribute type, found by reflection on the enum's fields. Each method throws when the
 * generic type is not an enum. Each reports success through its return value and sets the out
 * parameter to a fallback on failure.
 */
global using EnumUtil = EnumExtensions;
using System;
using System.ComponentModel;
using System.Reflection;


public static partial class EnumExtensions {
    public static bool TryParse<T>(string value, out T enumValue, bool ignoreCase = true)
      where T : struct {
        // Get Type Information
        Type enumType = typeof(T);

        // Validate 
        if (!enumType.IsEnum) {
            throw new ArgumentException("T must be an enum type (is " + enumType + ").");
        }

        if (String.IsNullOrWhiteSpace(value)) {
            throw new ArgumentException("Input string null or empty.");
        }

        // Enum.IsDefined with a string matches member names exactly, so the case-insensitive loop
        // below runs only when that exact check fails.
        var defined = Enum.IsDefined(enumType, value);
        
        if (ignoreCase && !defined) {
            var names = Enum.GetNames(enumType);
            var values = (T[])Enum.GetValues(enumType);
            for (var i = 0; i < names.Length; i++) {
                // Both sides are lowercased, so "red" matches a member named Red; the first match
                // in declaration order wins.
                if (names[i].ToLower() == value.ToLower()) {
                    enumValue = values[i];
                    return true;
                }
            }
        } else if (defined) {
            // Get the Enum Converter for the Type
            var converter = TypeDescriptor.GetConverter(enumType);
            enumValue = (T)converter.ConvertFromString(value);
            return true;
        }

        enumValue = default(T);
        return false;
    }

    public static bool TryFromAttribString<E, A>(string value, out E enumValue, bool ignoreCase = false)
      where E : struct
      where A : Attribute {
        // Get Type Information
        Type enumType = typeof(E);

        if (!enumType.IsEnum) {
            throw new ArgumentException("E must be an enum type (is " + enumType + ".");
        }

        // Lowering the input here pairs with lowering each attribute's text below, so both sides
        // compare in the same case.
        if (ignoreCase) {
            value = value.ToLower();
        }

        var names = Enum.GetNames(enumType);
        var values = (E[])Enum.GetValues(enumType);
        for (var i = 0; i < names.Length; i++) {
            var attribs = enumType.GetField(names[i]).GetCustomAttributes(typeof(A), false) as A[];
            foreach (var attrib in attribs) {
                // The attribute's text comes from its ToString, so an attribute type that does not
                // override it yields its type name.
                var name = attrib.ToString();
                if (ignoreCase) {
                    name = name.ToLower();
                }

                if (value == name) {
                    enumValue = values[i];
                    return true;
                }
            }
        }

        enumValue = default(E);
        return false;
    }

    public static bool TryToAttribString<E, A>(E enumValue, out string value)
      where E : struct
      where A : Attribute {
        // Get Type Information
        Type enumType = typeof(E);

        if (!enumType.IsEnum) {
            throw new ArgumentException("E must be an enum type (is " + enumType + ".");
        }

        FieldInfo fieldInfo = enumType.GetField(enumValue.ToString());

        if (fieldInfo != null) {
            A[] attribs = fieldInfo.GetCustomAttributes(typeof(A), false) as A[];

            if (attribs != null && attribs.Length > 0) {
                value = attribs[0].ToString();
                return true;
            }
        }

        // When no attribute is found, the member name is still returned, though the result is
        // false.
        value = enumValue.ToString();
        return false;
    }
}

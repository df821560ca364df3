/*
 * Reflection helpers: a field lookup that also finds private fields declared on base classes, and
 * a formatter that gives the name a Type would have in C# source. CSharpName maps built-in types
 * to keywords and recurses through array, pointer and generic argument types.
 */
global using TypeNameUtil = TypeExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
public static class TypeExtensions
{
    private static Dictionary<Type, string> primitiveTypeKeywords = new Dictionary<Type, string>
    {
        { typeof(byte), "byte" },
        { typeof(sbyte), "sbyte" },
        { typeof(short), "short" },
        { typeof(ushort), "ushort" },
        { typeof(int), "int" },
        { typeof(uint), "uint" },
        { typeof(long), "long" },
        { typeof(ulong), "ulong" },
        { typeof(char), "char" },
        { typeof(float), "float" },
        { typeof(double), "double" },
        { typeof(bool), "bool" },
        { typeof(object), "object" },
        { typeof(string), "string" },
        { typeof(decimal), "decimal" }
    };
    private static readonly Regex genericArgCountSpecifierRegex = new Regex("`[0-9]*");
    public static FieldInfo GetFieldIncludingInheritedPrivate(this Type type, string name, BindingFlags flags = BindingFlags.Default)
    {
        // When neither Instance nor Static is given, both are searched.
        if ((flags & (BindingFlags.Instance | BindingFlags.Static)) == 0)
        {
            flags |= BindingFlags.Instance | BindingFlags.Static;
        }
        while (true)
        {
            // Each level is searched with DeclaredOnly while walking BaseType until it is null,
            // because GetField does not return private fields inherited from a base class.
            FieldInfo field = type.GetField(name, flags | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if ((object)field != null)
            {
                return field;
            }
            type = type.BaseType;
            if ((object)type == null)
            {
                return null;
            }
        }
    }
    public static string CSharpName(this Type type)
    {
        string value;
        if (primitiveTypeKeywords.TryGetValue(type, out value))
        {
            return value;
        }
        if (type.IsArray)
        {
            // Rank 2 adds one comma, giving int[,], and jagged arrays recurse through the element
            // type.
            return type.GetElementType().CSharpName() + "[" + new string(',', type.GetArrayRank() - 1) + "]";
        }
        if (type.IsPointer)
        {
            return type.GetElementType().CSharpName() + "*";
        }
        value = type.ToString();
        Type[] args = type.GetGenericArguments();
        if (args.Length > 0)
        {
            string originalName = value;
            // Type.ToString gives names such as
            // System.Collections.Generic.Dictionary`2[System.Int32,System.String]. The bracketed
            // part is cut off, and each `N is replaced by the next N arguments, giving
            // System.Collections.Generic.Dictionary<int, string>.
            value = value.Substring(0, value.IndexOf('['));
            int nextArg = 0;
            try
            {
                value = genericArgCountSpecifierRegex.Replace(value, delegate (Match match)
                {
                    int num = int.Parse(match.Value.Substring(1));
                    string[] array = new string[num];
                    for (int i = 0; i < num; i++)
                    {
                        string[] array2 = array;
                        int num2 = i;
                        Type[] array3 = args;
                        int num3 = nextArg;
                        nextArg = num3 + 1;
                        array2[num2] = array3[num3].CSharpName();
                    }
                    return "<" + string.Join(", ", array) + ">";
                });
                // If the counts do not use up every argument, or parsing fails, the unformatted
                // name is kept.
                if (nextArg != args.Length)
                {
                    value = originalName;
                }
            }
            catch (Exception)
            {
                value = originalName;
            }
        }
        // Nested types use '+' in reflection names and '.' in C#.
        return value.Replace('+', '.');
    }
}

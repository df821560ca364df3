/*
 * String formatting and iteration helpers over IEnumerable. The set and list printers differ only
 * in their brackets, braces or square brackets. The quoted variants wrap each item in double
 * quotes and pass those strings on to the unquoted printer. A null sequence prints as the text
 * null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class CollectionUtil
{
    public static string SetToString<T>(this IEnumerable<T> items)
    {
        if (items == null) {
            return "null";
        }
        return "{" + string.Join(", ",
                items.Select(delegate(T item) {
                    // Calls ToString on each item, so a null element throws NullReferenceException
                    // here. The quoted variants concatenate instead, which turns null into an
                    // empty pair of quotes.
                    return item.ToString();
                }).ToArray())
            + "}";
    } // method SetToString

    public static string SetToStringQuoted<T>(this IEnumerable<T> items)
    {
        if (items == null) {
            return "null";
        }
        return items.Select(delegate(T item) {
                return "\"" + item + "\"";
            })
            .SetToString();
    } // method SetToStringQuoted

    public static string ListToString<T>(this IEnumerable<T> items)
    {
        if (items == null) {
            return "null";
        }
        return "[" + string.Join(", ",
                items.Select(delegate(T item) {
                    return item.ToString();
                }).ToArray())
            + "]";
    } // method ListToString

    public static string ListToStringQuoted<T>(this IEnumerable<T> items)
    {
        if (items == null) {
            return "null";
        }
        return items.Select(delegate(T item) {
                return "\"" + item + "\"";
            })
            .ListToString();
    } // method ListToStringQuoted

    public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
    {
        foreach (T item in items) {
            action.Invoke(item);
        }
    } // method ForEach

    public static void ForEach<T>(this IEnumerable<T> items, Action<T, int> action)
    {
        // The index starts at 0 and rises by one per item, in enumeration order.
        int num = 0;
        foreach (T item in items) {
            action.Invoke(item, num++);
        }
    } // method ForEach

    public static IEnumerator<T> EmptyEnumerator<T>()
    {
        // Yields nothing; each call returns a new, separate enumerator.
        yield break;
    } // method EmptyEnumerator

    public static IEnumerable<T> Yield<T>(this T item)
    {
        // Wraps one item, null included, as a lazily produced single-element sequence.
        yield return item;
    } // method Yield
} // class CollectionUtil

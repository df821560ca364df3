/*
 * Array helpers that build a new array for each resize, insert, add or remove rather than changing
 * the existing one in place. The ref methods (Resize, Insert, Add, InsertRange, AddRange,
 * RemoveAt, Remove) point the caller's variable at the new array. Each With* extension runs a
 * ref-based operation on its own copy of the parameter and returns the result, so the caller's
 * variable stays unchanged unless it assigns the return value. Add is built on Insert and Remove
 * on RemoveAt. The range methods and SubArray can hand back the very array passed in rather than a
 * copy.
 */
using System;

public static class ArrayHelpers
{
    /// <summary>
    /// Reference equality comes first, so two nulls or the same instance are equal; then lengths,
    /// then each byte. Because of params, bytes can be listed inline: new byte[] {1,
    /// 2}.ArrayEquals(1, 2) is true.
    /// </summary>
    public static bool ArrayEquals(this byte[] first, params byte[] second)
    {
        if (first == second) {
            return true;
        }
        if (first == null || second == null) {
            return false;
        }
        int length = first.Length;
        if (length != second.Length) {
            return false;
        }
        for (int i = 0; i < length; i++) {
            if (first[i] != second[i]) {
                return false;
            }
        }
        return true;
    } // method ArrayEquals

    /// <summary>
    /// Works on an untyped Array by reading the element type from the runtime type. A length equal
    /// to the current one keeps the same instance.
    /// </summary>
    public static void Resize(ref Array array, int newLength)
    {
        if (array.Length != newLength) {
            var type = array.GetType().GetElementType();
            Array resized = Array.CreateInstance(type, newLength);
            // Shrinking drops the tail and growing pads with defaults, e.g. 5 to 3 copies 3
            // elements, while 3 to 5 copies 3 and leaves 2 defaults.
            Array.Copy(array, resized, Math.Min(array.Length, newLength));
            array = resized;
        }
    } // method Resize

    public static Array WithResize(this Array array, int newLength)
    {
        Resize(ref array, newLength);
        return array;
    } // method WithResize

    public static T[] WithResize<T>(this T[] array, int newLength)
    {
        Array.Resize(ref array, newLength);
        return array;
    } // method WithResize

    /// <summary>
    /// When the whole array is requested and alwaysCopy is false, the source instance itself is
    /// returned, so writes to the result also change the source.
    /// </summary>
    public static T[] SubArray<T>(this T[] array, int start, int length, bool alwaysCopy = false)
    {
        if (!alwaysCopy && start == 0 && length == array.Length) {
            return array;
        }
        T[] result = new T[length];
        Array.Copy(array, start, result, 0, length);
        return result;
    } // method SubArray

    public static T[] CreateFilledByNew<T>(int count) where T: new()
    {
        var array = new T[count];
        for (int i = 0; i < count; i++) {
            // For value types default(T) is non-null and is kept; for reference types each slot
            // gets its own new T() rather than one shared instance.
            array[i] = default(T) != null
                ? default(T)
                : new T();
        }
        return array;
    } // method CreateFilledByNew

    public static T[] CreateFilledBy<T>(T value, int count)
    {
        T[] array = new T[count];
        for (int i = 0; i < count; i++) {
            array[i] = value;
        }
        return array;
    } // method CreateFilledBy

    /// <summary>
    /// index may run from 0 to Length inclusive. For example [a,b,c] with index 1 and x copies a,
    /// places x, then copies b,c to give [a,x,b,c].
    /// </summary>
    public static void Insert<T>(ref T[] array, int index, T item)
    {
        T[] result = new T[array.Length + 1];
        Array.Copy(array, 0, result, 0, index);
        result[index] = item;
        Array.Copy(array, index, result, index + 1, array.Length - index);
        array = result;
    } // method Insert

    public static T[] WithInsert<T>(this T[] array, int index, T item)
    {
        Insert(ref array, index, item);
        return array;
    } // method WithInsert

    public static void Add<T>(ref T[] array, T item)
    {
        Insert(ref array, array.Length, item);
    } // method Add

    public static T[] WithAdd<T>(this T[] array, T item)
    {
        Add(ref array, item);
        return array;
    } // method WithAdd

    /// <summary>
    /// Without alwaysCopy, null or empty items leave the array untouched, and a null or empty array
    /// is replaced by the items array itself, so the two then share storage. With alwaysCopy, nulls
    /// become EmptyArray&lt;T&gt;.Array and a fresh array is always built, which for a null array
    /// means index must be 0.
    /// </summary>
    public static void InsertRange<T>(ref T[] array, int index, T[] items, bool alwaysCopy = false)
    {
        if (alwaysCopy) {
            if (array == null) {
                array = EmptyArray<T>.Array;
            }
            if (items == null) {
                items = EmptyArray<T>.Array;
            }
        } else {
            if (items == null || items.Length == 0) {
                return;
            }
            if (array == null || array.Length == 0) {
                array = items;
                return;
            }
        }
        T[] result = new T[array.Length + items.Length];
        Array.Copy(array, 0, result, 0, index);
        Array.Copy(items, 0, result, index, items.Length);
        Array.Copy(array, index, result, index + items.Length, array.Length - index);
        array = result;
    } // method InsertRange

    public static T[] WithInsertRange<T>(this T[] array, int index, T[] items, bool alwaysCopy = false)
    {
        InsertRange(ref array, index, items, alwaysCopy);
        return array;
    } // method WithInsertRange

    /// <summary>
    /// Same null, empty and alwaysCopy rules as InsertRange, with the items always placed after the
    /// existing elements.
    /// </summary>
    public static void AddRange<T>(ref T[] array, T[] items, bool alwaysCopy = false)
    {
        if (alwaysCopy) {
            if (array == null) {
                array = EmptyArray<T>.Array;
            }
            if (items == null) {
                items = EmptyArray<T>.Array;
            }
        } else {
            if (items == null || items.Length == 0) {
                return;
            }
            if (array == null || array.Length == 0) {
                array = items;
                return;
            }
        }
        T[] result = new T[array.Length + items.Length];
        Array.Copy(array, 0, result, 0, array.Length);
        Array.Copy(items, 0, result, array.Length, items.Length);
        array = result;
    } // method AddRange

    public static T[] WithAddRange<T>(this T[] array, T[] items, bool alwaysCopy = false)
    {
        AddRange(ref array, items, alwaysCopy);
        return array;
    } // method WithAddRange

    /// <summary>
    /// Two passes: the first sums the lengths and the second copies, and null entries are skipped
    /// in both. For example [1,2], null, [3] gives [1,2,3].
    /// </summary>
    public static T[] JoinMany<T>(params T[][] arrays)
    {
        int num = 0;
        foreach (T[] array in arrays) {
            if (array != null) {
                num += array.Length;
            }
        }
        T[] array2 = new T[num];
        int num2 = 0;
        foreach (T[] array3 in arrays) {
            if (array3 != null) {
                Array.Copy(array3, 0, array2, num2, array3.Length);
                num2 += array3.Length;
            }
        }
        return array2;
    } // method JoinMany

    public static void RemoveAt<T>(ref T[] array, int index)
    {
        // Throws on an empty array because the new length would be -1.
        T[] result = new T[array.Length - 1];
        Array.Copy(array, 0, result, 0, index);
        // Copies the elements after index down by one: [a,b,c,d] at index 1 copies a, then
        // result.Length - index = 2 elements, c and d.
        Array.Copy(array, index + 1, result, index, result.Length - index);
        array = result;
    } // method RemoveAt

    public static T[] WithRemoveAt<T>(this T[] array, int index)
    {
        RemoveAt(ref array, index);
        return array;
    } // method WithRemoveAt

    public static bool Remove<T>(ref T[] array, T item)
    {
        // Only the first match found by Array.IndexOf is removed; when there is no match the array
        // is left as it is and false is returned.
        int num = Array.IndexOf(array, item);
        if (num >= 0) {
            RemoveAt(ref array, num);
            return true;
        }
        return false;
    } // method Remove

    public static T[] WithRemove<T>(this T[] array, T item)
    {
        Remove(ref array, item);
        return array;
    } // method WithRemove

    public static T[] WithRemove<T>(this T[] array, T item, out bool removed)
    {
        removed = Remove(ref array, item);
        return array;
    } // method WithRemove
} // class ArrayHelpers

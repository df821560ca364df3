using System;

public static class ArrayExtensions
{
    /// <summary>
    /// A new array of the same element type and the given length, holding the elements of the old
    /// one that fit.
    /// </summary>
    public static Array WithResize(Array array, int length)
    {
        Array result = Array.CreateInstance(array.GetType().GetElementType(), length);
        Array.Copy(array, result, Math.Min(array.Length, length));
        return result;
    }
}

public static class ArrayExtensions<T>
{
    /// <summary>Shuffles the array in place (Fisher-Yates).</summary>
    public static void Shuffle(T[] array, Random random)
    {
        for (int i = array.Length - 1; i > 0; --i)
        {
            int j = random.Next(i + 1);
            T swap = array[i];
            array[i] = array[j];
            array[j] = swap;
        }
    }
}

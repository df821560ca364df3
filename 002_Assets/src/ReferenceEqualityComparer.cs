/*
 * Equality comparer by object identity. == on a class-constrained T compares references, and the
 * hash ignores any GetHashCode override.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
public class ReferenceEqualityComparer<T> : IEqualityComparer<T> where T : class
{
    bool IEqualityComparer<T>.Equals(T x, T y)
    {
        return x == y;
    }
    int IEqualityComparer<T>.GetHashCode(T obj)
    {
        return RuntimeHelpers.GetHashCode((object)obj);
    }
}

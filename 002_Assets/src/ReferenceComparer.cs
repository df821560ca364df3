using System.Collections.Generic;
using System.Runtime.CompilerServices;

/// <summary>
/// Compares by reference, so a set of bundles holds each bundle object once whatever its Equals says.
/// </summary>
public sealed class ReferenceComparer<T> : IEqualityComparer<T> where T : class
{
	public bool Equals(T x, T y)
	{
		return ReferenceEquals(x, y);
	}

	public int GetHashCode(T obj)
	{
		return RuntimeHelpers.GetHashCode(obj);
	}
}

global using EnumUtils = Public;
using UnityEngine;
using System;

public static class Public
{
	public static bool HasFlag (this Enum e, Enum value)
	{
		// A null enum has no flags, so this gives false instead of throwing.
		if ( e == null )
		{
			return false;
		}
		
		if (value == null)
			throw new ArgumentNullException("value");
		
		// The flag must be of the same enum type
		if (e.GetType() != value.GetType())
			throw new ArgumentException(string.Format(
				"Enumeration type mismatch.  The flag is of type '{0}', was expecting '{1}'.",
				value.GetType(), e.GetType()));
		
		// Widened to ulong so any underlying enum type works; a zero flag always gives true.
		ulong num = Convert.ToUInt64(value);
		return ((Convert.ToUInt64(e) & num) == num);
	}

	public static bool TryParse<T> (this Enum e, string value, out T res)
	{
		// Spaces become underscores
		string found = value.Replace(' ', '_');
		// If it's straightforward
		if (Enum.IsDefined(typeof(T), found))
		{
			res = (T) Enum.Parse(typeof(T), found, true);
			return true;
		}

		// Case insensitive search (Enum.IsDefined is case sensitive)
		foreach (string name in Enum.GetNames(typeof(T)))
		{
			if ( name.Equals(found, StringComparison.OrdinalIgnoreCase) )
			{
				res = (T) Enum.Parse(typeof(T), name);
				return true;
			}
		}
		
		res = default(T);
		return false;
	}
}

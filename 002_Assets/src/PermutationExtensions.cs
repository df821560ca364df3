/*
 * Builds every non-empty subset of the list, keeping element order, for 2^n − 1 lists in all; an
 * empty list gives none.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class PermutationExtensions {
	public static List<List<T>> GetCombinations<T> (this List<T> list) 
	{
		List<List<T>> result = new List<List<T>>();
		
		for (int i = (1 << list.Count()) - 1 - 1; i >= 0; i--)
		{
			List<T> inner = new List<T>();
			// Clear bits select elements: for [a, b], i = 2, 1, 0 gives [a], [b], [a, b].
			for (int j = 0; j < list.Count(); j++)
				if ((i & (1 << j)) == 0)
					inner.Add(list[j]);
			result.Add(inner);
		}
		
		return result;
	}
}

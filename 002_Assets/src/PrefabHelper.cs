/*
 * Returns the object passed in, exactly as it was given.
 */
using UnityEngine;
public class PrefabHelper
{
    public static Object GetRootIfPrefab(Object obj)
    {
        return obj;
    }
}

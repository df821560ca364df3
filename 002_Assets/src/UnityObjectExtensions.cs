/*
 * Instantiates a Unity object and gives the copy the original's name, so it lacks the (Clone)
 * suffix Unity adds.
 */
global using PrefabLinkUtils = UnityObjectExtensions;
using UnityEngine;
public static class UnityObjectExtensions
{
    public static T InstantiateWithPrefabLink<T>(this T original) where T : Object
    {
        // Places the copy at the origin with no rotation.
        return original.InstantiateWithPrefabLink(Vector3.zero, Quaternion.identity);
    }
    public static T InstantiateWithPrefabLink<T>(this T original, Vector3 position, Quaternion rotation) where T : Object
    {
        T val = Object.Instantiate(original, position, rotation) as T;
        val.name = original.name;
        return val;
    }
}

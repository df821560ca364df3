/*
 * Stores a string array and an array of Unity objects as a ScriptableObject asset.
 */
using UnityEngine;

public class BuiltInBundleAsset : ScriptableObject
{
    public string[] contents;

    public Object[] assets;
}

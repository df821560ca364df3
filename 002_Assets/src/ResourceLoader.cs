/*
 * Loads a Resources asset synchronously and hands it to the callback. Any exception the callback
 * throws is logged instead of passed on.
 */
using System;
using UnityEngine;
public static class ResourceLoader
{
    public static void Load(MonoBehaviour owner, string path, Action<UnityEngine.Object> callback)
    {
        UnityEngine.Object arg = Resources.Load(path);
        try
        {
            callback(arg);
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }
}

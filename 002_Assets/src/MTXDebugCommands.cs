/*
 * Defines a debug-command hook that MTXProviderClient.Awake calls; it registers nothing.
 */
using uLink;

using UnityEngine;

#region Debug Commands

public static class MTXDebugCommands
{
    public static void RegisterDebugCommands()
    {
    }
}

#endregion // Debug Commands

/*
 * Converts between Unity GameObjects and uLink network view IDs, and derives an action timeout
 * from the network configuration.
 */
using Logging;
using UnityEngine;
using uLink;
public static class NetworkHelper
{
    public static uLink.NetworkViewID GetViewID(GameObject gameObject)
    {
        // A null or destroyed object, or one without a network view, logs a warning and yields
        // NetworkViewID.unassigned.
        if ((bool)gameObject)
        {
            uLink.NetworkView networkView = uLink.NetworkView.Get(gameObject);
            if ((bool)networkView)
            {
                return networkView.viewID;
            }
            Logging.Logger.WarningConcat(LibraryLog.EXTENSIONS, "Failed to get Network View from: ", gameObject);
        }
        else
        {
            Logging.Logger.Warning(LibraryLog.EXTENSIONS, "Failed to get Network View on Null Object");
        }
        return uLink.NetworkViewID.unassigned;
    }
    public static GameObject GetGameObject(uLink.NetworkViewID viewID)
    {
        uLink.NetworkView networkView = uLink.NetworkView.Find(viewID);
        if ((bool)networkView)
        {
            return networkView.gameObject;
        }
        return null;
    }
    public static int ActionTimeout()
    {
        // 20% above the configured timeoutDelay, truncated, so 10 gives 12.
        return (int)(uLink.Network.config.timeoutDelay * 1.2);
    }
}

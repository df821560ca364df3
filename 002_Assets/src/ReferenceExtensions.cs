/*
 * Classifies a GameObject by looking up networking components in its hierarchy, and is reachable
 * everywhere under the alias EntityUtils. Local-player status depends only on a NetworkUserClient
 * in the parents. Robot and vehicle status both come from a NetPlayerClient in the parents, a
 * vehicle being any player that is not a robot; a missing component logs an error and yields false
 * for both. The component lookups search parents first, then children.
 */
global using EntityUtils = ReferenceExtensions;
using UnityEngine;
using Logging;

public static class ReferenceExtensions
{
    public static bool IsLocalPlayer(GameObject gameObject)
    {
        return GameObjectExtensions.GetComponentInParents<NetworkUserClient>(gameObject, true) != null;
    }

    public static bool IsRobot(GameObject gameObject)
    {
        NetPlayerClient netPlayerClient = GameObjectExtensions.GetComponentInParents<NetPlayerClient>(gameObject, true);
        if ((bool)netPlayerClient)
        {
            return netPlayerClient.IsRobot();
        }
        else
        {
            Logging.Logger.ErrorConcat(GameLog.PLAYER, "Failed to find out if object is a Robot: ", gameObject);
            return false;
        }
    }

    public static bool IsVehicle(GameObject gameObject)
    {
        NetPlayerClient netPlayerClient = GameObjectExtensions.GetComponentInParents<NetPlayerClient>(gameObject, true);
        if ((bool)netPlayerClient)
        {
            return !netPlayerClient.IsRobot();
        }
        else
        {
            Logging.Logger.ErrorConcat(GameLog.PLAYER, "Failed to find out if object is a Vehicle: ", gameObject);
            return false;
        }
    }

    public static GameObject GetPlayerObject(GameObject gameObject)
    {
        // A NetPlayerClient takes precedence over a NetPlayerProxy; the result is null when
        // neither is found above or below.
        NetPlayerClient componentInParentsOrChildren = GetComponentInParentsOrChildren<NetPlayerClient>(gameObject);
        if ((bool)componentInParentsOrChildren)
        {
            return componentInParentsOrChildren.gameObject;
        }
        else
        {
            NetPlayerProxy netPlayerProxy = GetComponentInParentsOrChildren<NetPlayerProxy>(gameObject);
            if ((bool)netPlayerProxy)
            {
                return netPlayerProxy.gameObject;
            }
            else
            {
                return null;
            }
        }
    }

    public static T GetComponentInParentsOrChildren<T>(this GameObject gameObject) where T : Component
    {
        T x = GameObjectExtensions.GetComponentInParents<T>(gameObject, true);
        if (!(bool)x)
        {
            // Unity's GetComponentInChildren also checks the object itself, and by default skips
            // inactive children.
            x = gameObject.GetComponentInChildren<T>();
        }
        return x;
    }
}

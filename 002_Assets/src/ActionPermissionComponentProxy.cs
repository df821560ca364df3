/*
 * Gives other scripts a permission check for actions. At Start it builds an ActionPermissions
 * object from the character data of the sibling NetworkUserProxyState and then passes each query
 * to it.
 */
using System;
using UnityEngine;
using WelreLia;

public class ActionPermissionComponentProxy : uLink.MonoBehaviour
{
    private ActionPermissions actionPermissions;

    private void Start()
    {
        var character = this.GetComponent<NetworkUserProxyState>().Character;
        this.actionPermissions = new ActionPermissions(character.actionPermissionList);
    }

    /// <summary>
    /// Both checks read the field that Start sets, so they can only be used once Start has run on
    /// this object.
    /// </summary>
    public bool CheckActionAllowed<T>() where T : struct, IConvertible
    {
        return this.actionPermissions.CheckActionAllowed<T>();
    }

    public bool CheckActionAllowedSpecific<T>(T action) where T : struct, IConvertible
    {
        return this.actionPermissions.CheckActionAllowedSpecific(action);
    }
}

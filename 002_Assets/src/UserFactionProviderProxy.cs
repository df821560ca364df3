using UnityEngine;

/// <summary>
/// Meant to be owned by the root of the user gameobject.
/// Automatically finds and sources the NetworkUserProxyState this object belongs to.
/// </summary>
public class UserFactionProviderProxy : FactionProvider 
{
    private NetworkUserProxyState userProxyState = null;
    
    private void Start()
    {
    }

    /// <summary>
    /// Looks up the proxy state lazily on the first call. Returns UNKNOWN while there is no
    /// character.
    /// </summary>
    public override Faction GetFaction()
    {
        if (userProxyState == null)
        {
            // userProxyState not set yet, attempting to find possible state
            userProxyState = transform.root.GetComponentInChildren<NetworkUserProxyState>();
        }

        // The state itself is not null-checked, so a missing NetworkUserProxyState under the root
        // makes this throw.
        if (userProxyState.Character == null)
        {
            // no character to check faction from, return unknown
            return Faction.UNKNOWN;
        }
        else
        {
            return userProxyState.Character.faction;
        }
    }
}

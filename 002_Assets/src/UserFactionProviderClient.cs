using UnityEngine;

/// <summary>
/// Meant to be owned by the root of the user gameobject.
/// Automatically finds and sources the NetworkUserClientState this object belongs to.
/// </summary>
public class UserFactionProviderClient : FactionProvider 
{
    private NetworkUserClientState userClientState = null;
    public Faction m_FallbackFaction;
    
    private void Start()
    {
    }

    /// <summary>
    /// The lookup is tried again on every call until a state is found; until then the fallback
    /// faction is returned.
    /// </summary>
    public override Faction GetFaction()
    {
        if (userClientState == null)
        {
            // userClientState not set yet, attempting to find possible state
            userClientState = transform.root.GetComponentInChildren<NetworkUserClientState>();
        }

        if (userClientState)
        {
            // Character is not null-checked here, unlike in the proxy provider.
            return userClientState.Character.faction;
        }
        else
        {
            // userClientState not set, locking on base faction as attempts to find the
            // userClientState has failed
            return m_FallbackFaction;
        }
    }
}

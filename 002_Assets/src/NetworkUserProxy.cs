using System.Linq;
using UnityEngine;
using WelreLia;

//! \brief Attached to a player prefab representing another user from this client.
//! Receives updates from the server to display data about this user.
public class NetworkUserProxy : uLink.MonoBehaviour
{
    public void uLink_OnNetworkInstantiate(uLink.NetworkMessageInfo info)
    {
        Logging.Logger.Info(GameEngineLog.NETWORK_USER, "NetworkUserProxy: Instantiated " + info.networkView.owner);
    }

    private void Awake()
    {
        // Registered with Game on Awake and removed on OnDestroy, so Game tracks the proxy for its
        // whole lifetime.
        IGameUI.ProxyInstantiated(this.gameObject);
    }

    private void OnDestroy()
    {
        IGameUI.ProxyLeave(this.gameObject);
    }
}

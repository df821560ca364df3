/*
 * Links a networked object's HUD helper to the ProxyHUDComponent on its child tagged Player, and
 * applies group target markers received over the network. Update runs at most once a second and
 * does one lookup step per run: the player child, then its ProxyHUDComponent, then the back-link.
 * The link therefore appears on the third run at the earliest, about two seconds after the first.
 */
using UnityEngine;
using uLink;
using Logging;


public class NetworkProxyHUDComponent : UnityEngine.MonoBehaviour {

    ProxyHUDComponent proxyHUDComponent;
    public string markerString = string.Empty;

    GameObject playerObject;

    float nextUpdateTime = 0.0f;

    void Update() {
        if (Time.time < nextUpdateTime) {
            return;
        }

        nextUpdateTime = Time.time + 1.0f;

        if (!playerObject) {
            playerObject = gameObject.FindChildGameObjectByTag("Player");
            return;
        }

        if (!proxyHUDComponent) {
            proxyHUDComponent = playerObject.GetComponent<ProxyHUDComponent>();
            return;
        }

        proxyHUDComponent.networkProxyHUDComponent = this;
    }

    /// <summary>
    /// Resolves the marked object from its view ID and stores the marker on its
    /// NetworkProxyHUDComponent before walking down to the HUD marking widget. Any missing link
    /// logs an error and stops. A marker that arrives before the target's Update has found its
    /// ProxyHUDComponent is kept only in markerString.
    /// </summary>
    [RPC]
    void SetGroupTargetMarking(string marker, uLink.NetworkViewID targetViewID) {
		GameObject gameObject = NetworkHelper.GetGameObject(targetViewID);
		if (!gameObject) {
			Logger.Error(GameLog.GAME_COMPONENTS, "No GameObject found from targetedPlayer uLink.NetworkViewID. Cannot proceed with group target marking");
			return;
		}
		
		NetworkProxyHUDComponent targetNetworkProxyHUDComponent = gameObject.GetComponent<NetworkProxyHUDComponent>();
		if (!targetNetworkProxyHUDComponent) {
			Logger.Error(GameLog.GAME_COMPONENTS, "No NetworkProxyHUDComponent found from targetedNetPlayer GameObject. Cannot proceed with group target marking");
			return;
		}
		
		targetNetworkProxyHUDComponent.markerString = marker;
		
		ProxyHUDComponent targetProxyHUDComponent = targetNetworkProxyHUDComponent.proxyHUDComponent;
		if (!targetProxyHUDComponent) {
			Logger.Error(GameLog.GAME_COMPONENTS, "No ProxyHUDComponent found from targetNetworkProxyHUDComponent NetworkProxyHUDComponent. Cannot proceed with group target marking");
			return;
		}
		
		TUUIProxyHUDInstance targetHudInstance = targetProxyHUDComponent.GetProxyHudInstance();
		if (!targetHudInstance) {
			Logger.Error(GameLog.GAME_COMPONENTS, "No TUUIProxyHUDInstance found from targetProxyHUDComponent ProxyHUDComponent. Cannot proceed with group target marking");
			return;
		}
		
        TUUIGroupLeaderTargetMarking targetMarking = targetHudInstance.GetGroupLeaderTargetMarking();
		if (!targetMarking) {
			Logger.Error(GameLog.GAME_COMPONENTS, "No TUUIGroupLeaderTargetMarking found from targetHudInstance TUUIGroupLeaderTargetMarking. Cannot proceed with group target marking");
			return;
		}
        
		targetMarking.SaveMarkerString(marker);
    }
}

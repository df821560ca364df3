using UnityEngine;
using uLink;
using Logging;

public class NetworkChildObjectInstantiator : uLink.MonoBehaviour {
	
	[System.Serializable]
	public class NetworkObject {
		public GameObject creatorPrefab;
		public GameObject ownerPrefab;
		public GameObject proxyPrefab;
		
		/// <summary>
		/// Asks for a creator prefab plus at least one of owner and proxy. A missing owner or proxy
		/// prefab is passed on as a null name.
		/// </summary>
		public void Instantiate(uLink.NetworkPlayer owner, GameObject parent) {
			if (!creatorPrefab) {
				Logger.Error(GameLog.GAME_COMPONENTS, "No creatorPrefab supplied; this  is necessary");
				return;
			}
			
			if (!ownerPrefab && !proxyPrefab) {
				Logger.Error(GameLog.GAME_COMPONENTS, "Neither ownerPrefab or proxyPrefab supplied; one of these is necessary");
				return;
			}
			
			// The prefabs are passed by name, so each prefab's name must match a prefab the
			// network instantiation can find.
			NetworkObjectUtil.InstantiateNetworkChildObject(owner, parent.transform, proxyPrefab ? proxyPrefab.transform.name : null, ownerPrefab ? ownerPrefab.transform.name : null, creatorPrefab.transform.name);
		}
	}
	public NetworkChildObjectInstantiator.NetworkObject[] networkObjects;
	
	// Use this for initialization
	void Start () {
		// Runs once in Start, giving each entry a child owned by this object's network owner.
		foreach (NetworkChildObjectInstantiator.NetworkObject networkObject in networkObjects) {
			networkObject.Instantiate(networkView.owner, gameObject);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

/*
 * Data only: serializable server and proxy prefab pairs, each with a location and a hidden
 * instance slot.
 */
using UnityEngine;

public class NetworkObjectInstantiator : uLink.MonoBehaviour {
	
	[System.Serializable]
	public class NetworkObject {
		public GameObject serverPrefab;
		public GameObject proxyPrefab;
		public Transform location;
		
		[HideInInspector] public GameObject instance;
	}
	
	public NetworkObject[] networkObjects;
}

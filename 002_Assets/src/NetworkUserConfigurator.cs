/*
 * Server-side setup that, for a player's object, removes its existing networked children and then
 * spawns one networked child per entry in playerPrefabs. Each entry's base name gets the @Creator,
 * @Owner or @Proxy suffixes from NetworkObjectUtil. The instantiate type decides which name the
 * owning client and other clients receive. On a peer that is not the server the component destroys
 * its own GameObject in Awake, so ConfigureUser is meant to run only on the server.
 */
using System;
using UnityEngine;
using uLink;
using MonoBehaviour = UnityEngine.MonoBehaviour;
using Network = uLink.Network;
using NetworkPlayer = uLink.NetworkPlayer;

public class NetworkUserConfigurator : MonoBehaviour
{
	[Serializable]
	public class NetworkPrefab
	{
		public string prefabName;
		public NetworkInstantiateType instantiateType;
	}
	
	public enum NetworkInstantiateType
	{
		DISTINCT_CLIENT_PROXY = 1,
		SAME_CLIENT_PROXY = 2,
		NO_PROXY = 3,
	}
	
	
	public NetworkPrefab[] playerPrefabs;
		
	
	public void Awake()
	{
		// this auto configurator is only used on the server
		if(!Network.isServer)
		{			
			Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// Example: prefab "Gun" with SAME_CLIENT_PROXY spawns "Gun@Creator" on the server and
	/// "Gun@Proxy" for owner and other clients alike.
	/// </summary>
	public void ConfigureUser(NetworkPlayer player, GameObject playerObject)
	{
		// The player's existing network children are cleared once, then each configured prefab
		// spawns its own.
		NetworkObjectUtil.DestroyNetworkChildObjects(playerObject.transform);
		foreach (NetworkPrefab playerPrefab in playerPrefabs)
		{
			string serverPrefabName = NetworkObjectUtil.GetServerPrefabName(playerPrefab.prefabName);
			
			string clientPrefabName;
			string proxyPrefabName;
			switch(playerPrefab.instantiateType) {
				case NetworkInstantiateType.DISTINCT_CLIENT_PROXY:
					clientPrefabName = NetworkObjectUtil.GetClientPrefabName(playerPrefab.prefabName);
					proxyPrefabName = NetworkObjectUtil.GetProxyPrefabName(playerPrefab.prefabName);
					break;
				case NetworkInstantiateType.SAME_CLIENT_PROXY:
					clientPrefabName = NetworkObjectUtil.GetProxyPrefabName(playerPrefab.prefabName);
					proxyPrefabName = NetworkObjectUtil.GetProxyPrefabName(playerPrefab.prefabName);
					break;
				case NetworkInstantiateType.NO_PROXY:
					clientPrefabName = NetworkObjectUtil.GetClientPrefabName(playerPrefab.prefabName);
					proxyPrefabName = null;
					break;
				default:
					// Values outside the three members, such as an unset serialized 0, throw here
					// and stop the loop, so later prefabs are not spawned.
					throw new Exception("Unsupported NetworkInstantiateType " + playerPrefab.instantiateType);
			}
			
			NetworkObjectUtil.InstantiateNetworkChildObject(player, playerObject.transform, proxyPrefabName, clientPrefabName, serverPrefabName);
		}
	}
}

using UnityEngine;
using uLink;
using Network = uLink.Network;
using NetworkPlayer = uLink.NetworkPlayer;
using NetworkView = uLink.NetworkView;
using NetworkViewID = uLink.NetworkViewID;

/**
 *  For use in hierarchical / parenting of network objects that do not propogate RPCs between parent and child
 **/
public static class NetworkObjectUtil
{
	/// <summary>
	/// These suffixes build the three prefab names, one per role: server, owning client and other
	/// clients (proxy).
	/// </summary>
	public static string GetServerPrefabName(string prefabName)
	{
		return prefabName + "@Creator";
	}

	public static string GetClientPrefabName(string prefabName)
	{
		return prefabName + "@Owner";
	}

	public static string GetProxyPrefabName(string prefabName)
	{
		return prefabName + "@Proxy";
	}
	
	public static void InstantiateNetworkChildObject(NetworkPlayer player, Transform root, string proxyPrefab, string clientPrefab, string serverPrefab)
	{
		// if the object to attach to is / is a child of a network object then instantiate 
		// this object in syncronization with that instance.
		NetworkView parent = root.GetComponent<NetworkView>() ?? root.root.GetComponent<NetworkView>();
		NetworkViewID parentViewID = parent.viewID;
		// Spawns at the root's current pose, with the parent view ID as the initial data that
		// NestedNetworkObject reads back.
		Network.Instantiate(player, proxyPrefab, clientPrefab, serverPrefab, root.position, root.rotation, NetworkGroup.unassigned, parentViewID);
	}

	public static GameObject InstantiateNetworkChildObject(NetworkView parent, Vector3 position, Quaternion rotation, GameObject original)
	{
		NetworkViewID parentViewID = parent.viewID;
		return Network.Instantiate(original, position, rotation, NetworkGroup.unassigned, parentViewID);
	}
	
	public static void DestroyNetworkObject(Transform root, string proxyPrefab)
	{
		// find the proxy and destroy it on the network
		Transform proxy = root.Find(proxyPrefab + "(Clone)");
		if (proxy)
		{
			Network.Destroy(proxy.gameObject);
		}
	}
	
	public static void DestroyNetworkChildObjects(Transform root)
	{
		// Recurses depth first, so descendants are handled before their parent is destroyed.
		for (int i=0; i<root.childCount; i++)
		{
			Transform child = root.GetChild(i).transform;
			DestroyNetworkChildObjects(child);
				
			// if the child is a network object then just lazily destroy it (thus avoid
			// searching the whole tree for network objects).
			if (child.GetComponent<NetworkView>() != null)
			{
				Network.Destroy(child.gameObject);
			}
		}
	}
}

/*
 * When this object is network-instantiated, it moves itself under the object whose NetworkViewID
 * was passed as initial instantiation data. If parentName is set, it goes under that named direct
 * child instead. Awake caches whether a child name is configured, and uLink_OnNetworkInstantiate
 * then does the lookup and reparenting.
 */
using System;
using UnityEngine;
using uLink;
using NetworkMessageInfo = uLink.NetworkMessageInfo;
using NetworkView = uLink.NetworkView;
using NetworkViewID = uLink.NetworkViewID;

/**
 *  For use in hierarchical / parenting of network objects that do not propogate RPCs between parent and child
 **/
public class NestedNetworkObject : uLink.MonoBehaviour
{
	public string parentName;
	/// <summary>
	/// Set in Awake; true whenever parentName is anything other than exactly the empty string.
	/// </summary>
	private bool hasNamedParent;

	private void Awake()
	{
		hasNamedParent = !string.Empty.Equals(parentName);
	}
	
	public void uLink_OnNetworkInstantiate(NetworkMessageInfo info)
	{
		// Acts only when the instantiation message is for this component's own network view.
		if (networkView.viewID == info.networkView.viewID)
		{
			NetworkViewID parentID;
			// The parent id must be the first value in the initial data; if it cannot be read, the
			// object stays where it was spawned.
			if (!info.networkView.initialData.TryRead(out parentID))
			{
				Logging.Logger.Error(
					GameEngineLog.NETWORK_OBJECT,
					"Failed to read parent network when network instantiating GameObject " + name + " Data: " + info.networkView.initialData
				);
				return;
			}
			
			NetworkView parentView = NetworkView.Find(parentID);
			Transform parentTransform = parentView.transform;
			
			// parent controller is not the root object
			if (hasNamedParent)
			{
				// FindChild searches direct children of the parent's root transform only.
				Transform newParentTransform = parentView.transform.FindChild(parentName);
				
				if(newParentTransform == null)
				{
					// handle stripped prefabs
					newParentTransform = parentView.transform.FindChild(parentName + "(Clone)");
				}
				
				if (newParentTransform == null)
				{
					Logging.Logger.Error(
						GameEngineLog.NETWORK_OBJECT,
						"Error nesting network object " + name + ". Could not find named parent " + parentName
					);
					// Without the named child the object is left unparented rather than falling
					// back to the root.
					return;
				}
				
				parentTransform = newParentTransform;
			}
			
			transform.parent = parentTransform.transform;
		}
	}
}

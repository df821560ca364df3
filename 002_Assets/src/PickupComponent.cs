/*
 * Spawns networked pickups, applies their type and amount on each instance, and plays effects on
 * request. CreatePickup packs type and amount as initial data, and uLink_OnNetworkInstantiate
 * reads them back in the same order: type, then amount.
 */
using uLink;
using UnityEngine;

/// <summary>
/// Pickup component handles all pickups. Attached to gameobjects on prefabs designating the collectables
/// </summary>
public class PickupComponent : uLink.MonoBehaviour
{
    public GameObject m_pickupVfxPrefab;
    public string m_pickupAudio;
    
    /// <summary>
    /// Received over the network as its integer value, so reordering the members changes what peers
    /// read.
    /// </summary>
    public enum Type
    {
        Energon = 0,
        Health,
        Relics,
        Nothing,
        RedEnergon
    }

    public Type m_Type = Type.Energon;

    public float m_Amount = 100;

    public bool m_Autodestroy = true;
	
	public float m_LifeTime = 30;

	private void Update () 
    {
	}

    public static GameObject CreatePickup(GameObject pickupPrefab, Vector3 position, Quaternion rotation, PickupComponent.Type pickupType, float amount)
    {
        // Returns null without spawning when the amount is zero or negative or the prefab is
        // missing.
        if (amount > 0 && pickupPrefab)
        {
            GameObject go = (GameObject)uLink.Network.Instantiate(pickupPrefab, position, rotation, uLink.NetworkGroup.unassigned, new object[] { pickupType, amount });
            return go;
        }
        return null;
    }

	public void uLink_OnNetworkInstantiate(uLink.NetworkMessageInfo info)
	{
		m_Type = (PickupComponent.Type)info.networkView.initialData.Read<int>();
		m_Amount = info.networkView.initialData.Read<float>();
	}
	
	private void uLink_OnSerializeNetworkViewOwner(uLink.BitStream stream, uLink.NetworkMessageInfo info)
	{
        
        // Owner serialization goes through the same routine as other peers.
        this.uLink_OnSerializeNetworkView(stream, info);
	}
	
	private void uLink_OnSerializeNetworkView(uLink.BitStream stream, uLink.NetworkMessageInfo info)
	{
	}

    [RPC]
    void PickupVfx() 
    {

        //should only be called on the owner
        if (m_pickupVfxPrefab)
        {
            Object.Instantiate(m_pickupVfxPrefab, transform.position, Quaternion.identity);
        }
        // Audio is posted only when an event name is given.
        if(!m_pickupAudio.IsNullOrWhiteSpace())
            AudioManager.PostEvent(m_pickupAudio,gameObject);
    }
}

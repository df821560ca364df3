/*
 * Acts as the BlueMainStore energon store for the client user found among this object's parents.
 * Start resolves that user and its state. Fullness compares the character's main store against
 * capacity, while the amount and affordability checks are delegated to HangarManagerClient.
 */
using uLink;
using UnityEngine;

public class EnergonMainStoreComponent : uLink.MonoBehaviour, IEnergonStore
{
	private NetworkUserClient netUser;

	private NetworkUserClientState netState;

	private void Start()
	{
		this.netUser = base.gameObject.GetComponentInParents<NetworkUserClient>(true);
		this.netState = this.netUser.GetComponent<NetworkUserClientState>();
	}

	public EnergonType GetEnergonType()
	{
		return EnergonType.BlueMainStore;
	}

	public bool IsEnergonStoreFull()
	{
		return this.netState.Character.EnergonMainStore >= this.netState.Character.EnergonCapacity;
	}

	public int GetCurrentEnergon()
	{
		return HangarManagerClient.GetTotalRawEnergon(this.netUser);
	}

	public bool CanSpend(int cost)
	{
		return HangarManagerClient.CanAffordEnergon(this.netUser, cost);
	}
}

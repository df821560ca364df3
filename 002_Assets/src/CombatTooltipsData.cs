/*
 * Reads the local character's tooltip callout counters and asks the server to update them.
 * GetEntry caches the user client state from this same GameObject on first use, then scans the
 * character's callout array for the entry whose botID matches the current bot. The three Get
 * methods read fields from that entry. The three Set methods send unreliable RPCs to the server
 * with this object's network view ID. SendMiningProbeUsed is an RPC target that reports consumable
 * slot 0 as activated to the UI.
 */
using UnityEngine;

/// This class stores the tooltip data, and provides
/// Client -> Server methods to interact with it.
public class CombatTooltipsData : uLink.MonoBehaviour
{
	private NetworkUserClientState userClientState;
	private GameObject localUser;

	private void SetUserClientState()
	{
		localUser = gameObject;
		userClientState = localUser.GetComponent<NetworkUserClientState>();
	}

	/// <summary>
	/// Returns null when no entry's botID equals the current bot id, which includes an array
	/// holding only null entries.
	/// </summary>
	private CombatTooltipCallouts GetEntry()
	{
		if (userClientState == null)
		{
			SetUserClientState();
		}

		int id = (int)userClientState.Character.currentBotId;
		CombatTooltipCallouts[] callouts = userClientState.Character.CombatTooltipCalloutsData;

		// Find the entry for the client if it's present.
		foreach (var entry in callouts)
		{
			if (entry != null && entry.botID == id)
			{
				return entry;
			}
		}
		return null;
	}

	public int GetEquipmentTooltipState(int slot)
	{
		CombatTooltipCallouts entry = GetEntry();
		if (entry == null)
		{
			// With no matching entry the result is 1, while a slot outside 0 to 2 falls through to
			// 0 below.
			return 1;
		}

		switch (slot)
		{
			case 0:
			{
				return entry.equipment1Callouts;
			}
			case 1:
			{
				return entry.equipment2Callouts;
			}
			case 2:
			{
				return entry.equipment3Callouts;
			}
		}
		return 0;
	}

	public int GetConsumableTooltipState(int slot)
	{
		CombatTooltipCallouts entry = GetEntry();
		if (entry == null)
		{
			return 1;
		}

		switch (slot)
		{
			case 0:
			{
				return entry.consumable1Callouts;
			}
			case 1:
			{
				return entry.consumable2Callouts;
			}
			case 2:
			{
				return entry.consumable3Callouts;
			}
		}
		return 0;
	}
	
	public int GetWeaponTooltipState()
	{
		CombatTooltipCallouts entry = GetEntry();
		if (entry == null)
		{
			return 1;
		}
		
		return entry.weaponCallouts;
	}
	
	
	public void SetEquipmentTooltipState(int idx)
	{
		if (!localUser)
			localUser = gameObject;
		
		// Without a network view on the object, the server receives NetworkViewID.unassigned
		// instead of a real ID.
		uLink.NetworkView view = uLink.NetworkView.Get(localUser);
		uLink.NetworkViewID viewId = view != null ? view.viewID : uLink.NetworkViewID.unassigned;
		networkView.UnreliableRPC("SetEquipmentTooltipState", uLink.NetworkPlayer.server, (object)viewId, (object)idx);
	}

	public void SetConsumableTooltipState(int idx)
	{
		if (!localUser)
			localUser = gameObject;
		
		uLink.NetworkView view = uLink.NetworkView.Get(localUser);
		uLink.NetworkViewID viewId = view != null ? view.viewID : uLink.NetworkViewID.unassigned;
		networkView.UnreliableRPC("SetConsumableTooltipState", uLink.NetworkPlayer.server, (object)viewId, (object)idx);
	}

	public void SetWeaponTooltipState()
	{
		if (!localUser)
			localUser = gameObject;
		
		uLink.NetworkView view = uLink.NetworkView.Get(localUser);
		uLink.NetworkViewID viewId = view != null ? view.viewID : uLink.NetworkViewID.unassigned;
		// Unlike the equipment and consumable versions, only the view ID is sent, with no slot
		// index.
		networkView.UnreliableRPC<uLink.NetworkViewID>("SetWeaponTooltipState", uLink.NetworkPlayer.server, viewId);
	}

	[RPC]
	public void SendMiningProbeUsed()
	{
		IGameUI.ConsumableActivated(0);
	}
}

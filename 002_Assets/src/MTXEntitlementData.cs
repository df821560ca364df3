using System;
using PropertySystem;
using PropertyField = PropertySystem.SyncPropertyAttribute;
using PropertyFlag = PropertySystem.PropertyFlags;

/// <summary>
/// Entitlement chosen by a player at the end of a battle.
/// </summary>
[Serializable]
public class MTXEntitlementData
{
	/// <summary>
	/// External reference id for the SKU
	/// </summary>
	[PropertyField(PropertyFlag.save)]
	public string ItemExternalId;

	/// <summary>
	/// The number of this item to give the player.
	/// </summary>
	[PropertyField(PropertyFlag.save)]
	public uint Quantity;
}

using System;
using PropertySystem;
using PropertyField = PropertySystem.SyncPropertyAttribute;
using PropertyFlag = PropertySystem.PropertyFlags;

/// <summary>
/// Represents a pending delta to the player's wallet.
/// </summary>
[Serializable]
public class MTXWalletUpdate
{
	/// <summary>
	/// The currency that the balance delta should be applied to.
	/// </summary>
	[PropertyField(PropertyFlag.save)]
	public MTXCurrency Currency;

	/// <summary>
	/// The amount of balance that should increased/decreased by.
	/// </summary>
	[PropertyField(PropertyFlag.save)]
	public int Amount;
}

using System;
using System.Collections.ObjectModel;
using PropertySystem;
using PropertyField = PropertySystem.SyncPropertyAttribute;
using PropertyFlag = PropertySystem.PropertyFlags;

/// <summary>
/// Collection of pending additions/subtractions to the wallet, to be committed atomically.
/// </summary>
[Serializable]
public class MTXWalletUpdateTransaction
{
	/// <summary>
	/// Unique identifier for this transaction.
	/// </summary>
	[PropertyField(PropertyFlag.save)]
	public string RequestId;

	/// <summary>
	/// Collection of pending additions/subtractions to the wallet, to be committed atomically.
	/// </summary>
	[PropertyField(PropertyFlag.save)]
	public MTXWalletUpdate[] Updates;
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using uLink;

/// <summary>
/// Represents a summary of all the player's currency balances.
/// </summary>
public class MTXWalletSummary
{
	private readonly List<MTXWalletBalance> _balances;

	/// <summary>
	/// The hash argument is accepted but never stored. A null list becomes empty, so lookups then
	/// return 0 or false.
	/// </summary>
	public MTXWalletSummary(List<MTXWalletBalance> balances, string unusedHash = null)
	{
		if (balances == null)
		{
			balances = new List<MTXWalletBalance>(0);
		}
		_balances = balances;
	}

	/// <summary>
	/// All balances.
	/// </summary>
	public ReadOnlyCollection<MTXWalletBalance> Balances
	{
		get { return _balances.AsReadOnly(); }
	}

	/// <summary>
	/// Gets the balance on the supplied currency, or 0 if the player's wallet doesn't have a balance for that currency.
	/// </summary>
	public uint GetBalance(MTXCurrency currency)
	{
		// If a currency appears more than once, only the first entry counts.
		var balance = _balances.FirstOrDefault(b => b.Currency == currency);
		return balance != null 
			? balance.Balance 
			: 0;
	}

	/// <summary>
	/// Gets whether or not the player can purchase the SKU, based on the balance and SKU's price.
	/// </summary>
	public bool CanPurchaseSku(MTXPriceStrategy price)
	{
		// A currency with no entry cannot be afforded, even when the price is 0. Example: a
		// balance of 100 can pay an amount of 100 but not 101.
		var balance = _balances.FirstOrDefault(b => b.Currency == price.Currency);
		return balance != null 
			? balance.Balance >= price.Amount
			: false;
	}

	public static object RpcDeserializer(BitStream bitstream, params object[] codecOptions)
	{
		// A negative count is rejected. Each balance is read through the codec registered for
		// MTXWalletBalance.
		int count = bitstream.ReadInt32();
		if (count < 0)
		{
			throw new FormatException("Invalid balance count " + count);
		}
		List<MTXWalletBalance> balances = new List<MTXWalletBalance>();
		for (int i = 0; i < count; i++)
		{
			balances.Add(bitstream.Read<MTXWalletBalance>());
		}

		// The wire format carries no hash, so null is always passed.
		string unusedHash = null;
		return new MTXWalletSummary(balances, unusedHash);
	}
}

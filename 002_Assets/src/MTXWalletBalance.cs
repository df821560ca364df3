using uLink;

/// <summary>
/// Represents a summary of a player's wallet AND
/// a delta to a player's wallet.
/// </summary>
public class MTXWalletBalance
{
	/// <summary>
	/// The currency that this balance update applies to.
	/// </summary>
	public readonly MTXCurrency Currency;

	/// <summary>
	/// The amount that the balance for the currency should be updated by.
	/// </summary>
	public readonly uint Balance;
	
	/// <summary>
	/// The same type serves as both an absolute balance and a delta. The amount is unsigned, so a
	/// delta built here can never be negative.
	/// </summary>
	public MTXWalletBalance(MTXCurrency currency, uint amount)
	{
		Currency = currency;
		Balance = amount;
	}

	public static object RpcDeserializer(BitStream bitstream, params object[] codecOptions)
	{
		// The wire order is currency, then a 32-bit unsigned amount.
		MTXCurrency currency = bitstream.Read<MTXCurrency>();
		uint amount = bitstream.ReadUInt32();
		return new MTXWalletBalance(currency, amount);
	}
}

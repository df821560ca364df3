global using MTXPriceStrategy = MarketplaceOffer;
using UnityEngine;
using uLink;

/// <summary>
/// Marketplace special offer.
/// </summary>
public class MarketplaceOffer
{
	/// <summary>
	/// The unique ID of the special offer.
	/// </summary>
	public readonly long Reference;

	/// <summary>
	/// The currency
	/// </summary>
	public readonly MTXCurrency Currency;

	/// <summary>
	/// The purchase amount, ignoring <see cref="IsPromoted"/>.
	/// </summary>
	public readonly double Amount;

	/// <summary>
	/// <c>true</c> if the special offer is promoted.
	/// </summary>
	public readonly bool IsPromoted;

	/// <summary>
	/// The promotion description.
	/// </summary>
	public readonly string PromotionDesc;

	/// <summary>
	/// The amount before the promotion if promoted, ignoring <see cref="IsMembersDiscounted"/>.
	/// </summary>
	public readonly double? OriginalAmount;

	/// <summary>
	/// <c>true</c> if the purchase amount is reduced as a premium member.
	/// </summary>
	public readonly bool IsMembersDiscounted;

	public MarketplaceOffer (
		long _reference,
		MTXCurrency _currency,
		double _amount,
		bool _isPromoted,
		string _promotionDesc,
		double? _originalAmount,
		bool _isMembersDiscounted)
	{
		Reference = _reference;
		Currency = _currency;
		Amount = _amount;
		IsPromoted = _isPromoted;
		PromotionDesc = _promotionDesc;
		OriginalAmount = _originalAmount;
		IsMembersDiscounted = _isMembersDiscounted;
	}

	#region RPC

	/// <summary>
	/// Fields are read in the order they are declared. The original amount is a nullable double.
	/// </summary>
	public static object RpcDeserializer (BitStream _stream, params object[] _codecOptions)
	{
		var reference = _stream.ReadInt64 ();
		var currency = _stream.Read<MTXCurrency> ();
		var amount = _stream.ReadDouble ();
		var isPromoted = _stream.ReadBoolean ();
		var promotionDesc = _stream.ReadString ();
		var originalAmount = _stream.Read<double?> ();
		var isMembersDiscounted = _stream.ReadBoolean ();

		return new MarketplaceOffer (
			reference,
			currency,
			amount,
			isPromoted,
			promotionDesc,
			originalAmount,
			isMembersDiscounted);
	}

	#endregion

	/// <summary>
	/// Equality and hashing use only Reference. Offers with the same Reference are equal even if
	/// amounts differ.
	/// </summary>
	public override bool Equals (object _obj)
	{
		if (_obj == null || !(_obj is MarketplaceOffer))
		{
			return false;
		}
		var other = (MarketplaceOffer)_obj;
		return Reference == other.Reference;
	}

	public override int GetHashCode ()
	{
		unchecked
		{
			return Reference.GetHashCode ();
		}
	}
}

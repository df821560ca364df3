global using MarketplaceSku = MTXSku;
global using ItemSku = MTXSku;
global using Sku = MTXSku;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using uLink;

/// <summary>
/// Represents an item that can be bought in the store, including all price strategies.
/// </summary>
public class MTXSku
{
	/// <summary>
	/// Unique identifier for the SKU.
	/// </summary>
	public readonly long Id;

	/// <summary>
	/// External reference identifier for the SKU.
	/// </summary>
	public readonly string ExternalId;

	/// <summary>
	/// Short name for the SKU.
	/// </summary>
	public readonly string Name;

	/// <summary>
	/// Tooltip for the SKU.
	/// </summary>
	public readonly string Tooltip;

	/// <summary>
	/// Simple description of the SKU.
	/// </summary>
	public readonly string ShortDesc;

	/// <summary>
	/// Complex description of the SKU.
	/// </summary>
	public readonly string DetailDesc;

	/// <summary>
	/// Max purchase limit for the local player for this SKU.
	/// </summary>
	public readonly uint? PlayerPurchaseLimit;

	/// <summary>
	/// Amount purchased by this user within their purchase limit window.
	/// </summary>
	public readonly uint? PlayerPurchasedAmount;

	/// <summary>
	/// Current number of items in stock for this SKU in the region.
	/// </summary>
	public readonly uint? CurrentRegionStock;

	private readonly List<MTXPriceStrategy> _priceStrategies;

	/// <summary>
	/// The virtual items that should be awarded for purchasing this SKU.
	/// </summary>
	public readonly MTXVirtualItem[] Items;

	/// <summary>
	/// When this SKU will stop being valid.
	/// </summary>
	public readonly DateTime? InactiveDate;

	/// <summary>
	/// Gets all the price strategies for this SKU.
	/// </summary>
	public ReadOnlyCollection<MTXPriceStrategy> PriceStrategies
	{
		get
		{ return _priceStrategies.AsReadOnly(); }
	}

	/// <summary>
	/// Returns the first strategy whose Reference matches, or null when none does.
	/// </summary>
	public MTXPriceStrategy GetPriceStrategyByReference(long reference)
	{
		return _priceStrategies.FirstOrDefault(price => price.Reference == reference);
	}

	/// <summary>
	/// Returns the first strategy priced in the given currency, or null. If several share a
	/// currency, only the earliest in list order is found.
	/// </summary>
	public MTXPriceStrategy GetPriceStrategyByCurrency(MTXCurrency currency)
	{
		return _priceStrategies.FirstOrDefault(price => price.Currency == currency);
	}

	/// <summary>
	/// True only if this exact strategy is in this SKU's list, as found by List.Contains and the
	/// strategy type's equality.
	/// </summary>
	public bool IsValidPrice(MTXPriceStrategy price)
	{
		return _priceStrategies.Contains(price);
	}

	public bool IsActive
	{
		get
		{
			// A SKU with no inactive date never expires. The comparison uses UTC, so InactiveDate
			// must also be UTC, as RpcDeserializer produces.
			return  InactiveDate == null 
				|| DateTime.UtcNow < InactiveDate.Value;
		}
	}

	public bool IsWithinPlayerLimit
	{
		get
		{
			// A missing limit or a missing purchased count counts as within the limit. Example:
			// limit 3 with 3 bought gives false, and with 2 bought gives true.
			return PlayerPurchaseLimit == null || PlayerPurchasedAmount == null 
				|| PlayerPurchaseLimit.Value > PlayerPurchasedAmount.Value;
		}
	}

	public bool HasPromotedPrice
	{
		// True when at least one strategy is promoted. An empty list gives false.
		get { return _priceStrategies.FirstOrDefault(a => a.IsPromoted) != null; }
	}

	public MTXSku(
		long id,
		string extId,
		string name,
		string tooltip,
		string shortDesc,
		string detailDesc,
		uint? playerLimit,
		uint? regionPurchaseAmount,
		uint? currentRegionStock,
		DateTime? inactiveDate,
		List<MTXPriceStrategy> priceStrategies,
		MTXVirtualItem[] items)
	{
		// Null arrays, lists and strings are replaced with empty ones, so callers never have to
		// null-check these members.
		if (items == null)
		{
			items = new MTXVirtualItem[0];
		}

		if (priceStrategies == null)
		{
			priceStrategies = new List<MTXPriceStrategy>(0);
		}

		Id = id;
		ExternalId = extId ?? string.Empty;
		Name = name ?? string.Empty;
		Tooltip = tooltip ?? string.Empty;
		ShortDesc = shortDesc ?? string.Empty;
		DetailDesc = detailDesc ?? string.Empty;
		PlayerPurchaseLimit = playerLimit;
		// This field is filled from the regionPurchaseAmount argument.
		PlayerPurchasedAmount = regionPurchaseAmount;
		CurrentRegionStock = currentRegionStock;
		InactiveDate = inactiveDate;
		// The list is kept rather than copied, so whoever passed it in can still change it.
		// PriceStrategies only wraps it read-only.
		_priceStrategies = priceStrategies;
		Items = items;
	}

	/// <summary>
	/// Reads fields in exactly the order the server writes them. Adding, removing or reordering a
	/// read shifts every later field.
	/// </summary>
	public static object RpcDeserializer(BitStream bitstream, params object[] codecOptions)
	{
		long id = bitstream.ReadInt64();
		string extId = bitstream.ReadString();
		string name = bitstream.ReadString();
		string tooltip = bitstream.ReadString();
		string shortDesc = bitstream.ReadString();
		string detailDesc = bitstream.ReadString();
		uint? playerLimit = bitstream.Read<uint?>();
		uint? regionPurchaseAmount = bitstream.Read<uint?>();
		uint? currentRegionStock = bitstream.Read<uint?>();

		DateTime? inactiveDate = null;
		// The date is optional on the wire: a boolean flag, then milliseconds since the Unix epoch
		// only when the flag is set.
		bool hasDate = bitstream.ReadBoolean();
		if (hasDate)
		{
			inactiveDate = TimeUtil.FromUnixEpochMillisUTC(bitstream.ReadInt64());
		}

		// A negative count means the stream is corrupt, so it is rejected before any loop runs. A
		// count of zero yields an empty list.
		int priceCount = bitstream.ReadInt32();
		if (priceCount < 0)
		{
			throw new FormatException("Invalid price strategy count " + priceCount);
		}
		List<MTXPriceStrategy> priceStrategies = new List<MTXPriceStrategy>();
		for (int i = 0; i < priceCount; i++)
		{
			priceStrategies.Add(bitstream.Read<MTXPriceStrategy>());
		}

		// Same rule as the price count: negative is rejected and zero gives an empty item array.
		int itemCount = bitstream.ReadInt32();
		if (itemCount < 0)
		{
			throw new FormatException("Invalid item count " + itemCount);
		}
		List<MTXVirtualItem> itemList = new List<MTXVirtualItem>();
		for (int i = 0; i < itemCount; i++)
		{
			itemList.Add(bitstream.Read<MTXVirtualItem>());
		}
		MTXVirtualItem[] items = itemList.ToArray();

		return new MTXSku(
			id,
			extId,
			name,
			tooltip, 
			shortDesc,
			detailDesc,
			playerLimit, 
			regionPurchaseAmount,
			currentRegionStock,
			inactiveDate,
			priceStrategies,
			items);
	}
}

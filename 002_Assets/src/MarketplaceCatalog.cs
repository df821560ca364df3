using System;
using uLink;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// The set of MTX SKUs and categories currently on the marketplace.
/// </summary>
public class MarketplaceCatalog
{
	/// <summary>
	/// The available Stock Keeping Units (SKUs).
	/// </summary>
	readonly List<MarketplaceSku> _skus;

	/// <summary>
	/// The available categories.
	/// </summary>
	public readonly MarketplaceCategory[] Categories;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="_skus">SKUs list.</param>
    /// <param name="_categories">Categories array.</param>
	public MarketplaceCatalog (List<MarketplaceSku> _skus, MarketplaceCategory[] _categories)
    {
        // A null list becomes empty. A non-null list is kept as given, not copied, so later
        // changes to it show through Skus.
        this._skus = _skus != null ? _skus : new List<MarketplaceSku> (0);
        Categories = _categories != null ? _categories : new MarketplaceCategory[0];
    }

	/// <summary>
	/// All SKUs, including promoted and currently inaccessible bundles.
	/// </summary>
	public ReadOnlyCollection<MarketplaceSku> Skus
	{
		get
		{
			return _skus.AsReadOnly ();
		}
	}

    /// <summary>
    /// Get a sorted version of the Skus.
    /// </summary>
    public ReadOnlyCollection<MarketplaceSku> SortSkus<TKey>(Func<MarketplaceSku, TKey> _func)
    {
        // Creates a new ordered snapshot each call; the stored order is unchanged.
        return _skus.OrderBy(_func).ToList().AsReadOnly();
    }

	public MarketplaceSku GetSkuByItemExternalId (string _itemExternalId)
	{
		// Null or whitespace ids find nothing. Otherwise the first SKU with a matching item is
		// returned, using exact ordinal comparison.
		if (_itemExternalId.IsNullOrWhiteSpace ())
		{
			return null;
		}

		return _skus.FirstOrDefault (
			sku => (sku.Items.FirstOrDefault (item => item.ItemExternalId == _itemExternalId) != null));
	}

	public MarketplaceSku GetSkuByExternalId (string _skuExternalId)
	{
		if (_skuExternalId.IsNullOrWhiteSpace ())
		{
			return null;
		}

		return _skus.FirstOrDefault (
			sku => sku.ExternalId == _skuExternalId);
	}

	/// <summary>
	/// Returns the first SKU with that id, or null.
	/// </summary>
	public MarketplaceSku GetSku (long _skuId)
	{
		return _skus.FirstOrDefault (
			sku => sku.Id == _skuId);
	}

	public bool ContainsSku (MarketplaceSku _sku)
	{
		if (_sku == null)
		{
			return false;
		}

		// Matches on Id only, not on reference.
		return GetSku (_sku.Id) != null;
	}

	/// <summary>
	/// Currently promoted SKUs.
	/// </summary>
	public ReadOnlyCollection<MarketplaceSku> PromotedSkus
	{
		get
		{
			// A new list is built on every read, so cache it when looping.
			return
				_skus
				.Where (a => a.HasPromotedPrice)
				.ToList ()
				.AsReadOnly ();
		}
	}

	#region RPC

	/// <summary>
	/// Wire order: SKU count, SKUs, then category count, categories. Any change must match the
	/// server's writer.
	/// </summary>
	public static object RpcDeserializer (BitStream _stream, params object[] _codecOptions)
	{
		int skusCount = _stream.ReadInt32 ();
		List<MarketplaceSku> skus = new List<MarketplaceSku> (skusCount);
		for (int i = 0; i < skusCount; ++i)
		{
			skus.Add (_stream.Read<MarketplaceSku> ());
		}

		int categoriesCount = _stream.ReadInt32 ();
		var categories = new MarketplaceCategory[categoriesCount];
		for (int i = 0; i < categoriesCount; ++i)
		{
			categories[i] = _stream.Read<MarketplaceCategory> ();
		}

		return new MarketplaceCatalog (skus, categories);
	}

	#endregion
}

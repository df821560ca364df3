using uLink;

/// <summary>
///  Marketplace category.
/// </summary>
public class MarketplaceCategory
{
	/// <summary>
	/// The display name.
	/// </summary>
	public readonly string Name;

	/// <summary>
	/// Push-overlay child categories.
	/// </summary>
	public readonly MarketplaceCategory[] SubCategories;

	/// <summary>
	/// IDs of the unique SKUs in this category.
	/// </summary>
	public readonly long[] SkuIds;

	/// <summary>
	/// Initializes a new instance of the <see cref="MarketplaceCategory"/> class.
	/// </summary>
	/// <param name="_name">Display name.</param>
	/// <param name="_subCategories">Push-overlay child categories.</param>
	/// <param name="_skuIds">Unique SKUs included in the category, subcategories excluded.</param>
	public MarketplaceCategory (string _name, MarketplaceCategory[] _subCategories, long[] _skuIds)
	{
		// Null or whitespace names become empty. Null arrays become empty, so members are never
		// null.
		Name =  !_name.IsNullOrWhiteSpace () ? _name : string.Empty;
		SubCategories = _subCategories != null ? _subCategories : new MarketplaceCategory[0];
		SkuIds = _skuIds != null ? _skuIds : new long[0];
	}

	#region RPC

	/// <summary>
	/// Wire order: name, child count, children read recursively, SKU count, Int64 SKU ids. A
	/// negative count from the stream throws on allocation.
	/// </summary>
	public static object RpcDeserializer (BitStream _stream, params object[] _codecOptions)
	{
		var name = _stream.ReadString ();

		var subCategoriesCount = _stream.ReadInt32 ();
		var subCategories = new MarketplaceCategory[subCategoriesCount];
		for (int i = 0; i < subCategoriesCount; ++i)
		{
			subCategories[i] = _stream.Read<MarketplaceCategory> ();
		}

		var skuIdsCount = _stream.ReadInt32 ();
		var skuIds = new long[skuIdsCount];
		for (int i = 0; i < skuIdsCount; ++i)
		{
			skuIds[i] = _stream.ReadInt64 ();
		}

		return new MarketplaceCategory (name, subCategories, skuIds);

	}

	#endregion
}

global using MTXVirtualItem = MarketplaceItem;
using UnityEngine;
using uLink;

public class MarketplaceItem
{
    /// <summary>
    /// The name of the item as shown on the marketplace.
    /// </summary>
    public readonly string Name;

    /// <summary>
    /// The quantity of the item in the package.
    /// </summary>
    public readonly uint Quantity;

    /// <summary>
    /// The external ID of the item.
    /// External IDs match MTX Catalog's item with Battlelog units.
    /// </summary>
    public readonly string ItemExternalId;

    /// <summary>
    /// Constructor for Item.
    /// </summary>
    /// <param name="_name">The name of the item as shown on the marketplace.</param>
    /// <param name="_quantity">The quantity of the item in the package.</param>
    /// <param name="_externalId">The External ID of the item which it has been synced with in Battlelog's script.</param>
    public MarketplaceItem (string _name, uint _quantity, string _externalId)
    {
        Name = _name ?? string.Empty;
        Quantity = _quantity;
        ItemExternalId = _externalId ?? string.Empty;
    }

    #region RPC

    /// <summary>
    /// Wire order: name, UInt32 quantity, external id. Null strings become empty.
    /// </summary>
    public static object RpcDeserializer (BitStream _stream, params object[] _codecOptions)
    {
        var name = _stream.ReadString ();
        var quantity = _stream.ReadUInt32 ();
        var itemExternalId = _stream.ReadString ();

        return new MarketplaceItem (name, quantity, itemExternalId);
    }

    #endregion
}

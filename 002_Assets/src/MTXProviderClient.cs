/*
 * Caches wallets and points of sale pushed by the server and checks and forwards purchase
 * requests. The static constructor registers RPC deserializers so incoming marketplace arguments
 * can be decoded. Awake creates empty caches, the ReceiveWallet and ReceivePointOfSale RPCs fill
 * them and broadcast update messages, and lookups return null rather than throwing when data is
 * absent. One purchase at a time: PurchaseSku stores callbacks and sends the request, and the
 * success or failure RPC runs and clears them. Wallet refreshes are limited to one per ten
 * seconds, a limit the lightbox-close handler lifts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Logging;

using uLink;

using UnityEngine;

/// <summary>
/// Client-side access to wallets, points of sale and purchases.
/// </summary>
public class MTXProviderClient : uLink.MonoBehaviour
{
    /// <summary>
    /// Only deserializers are given, serializers are null, so these types are decoded from incoming
    /// RPCs here; it runs once, before the first instance is created.
    /// </summary>
    static MTXProviderClient()
    {
        BitStreamCodec.Add<MarketplaceCatalog>(MarketplaceCatalog.RpcDeserializer, null);
        BitStreamCodec.Add<MTXSku>(MTXSku.RpcDeserializer, null);
        BitStreamCodec.Add<MarketplaceItem>(MarketplaceItem.RpcDeserializer, null);
        BitStreamCodec.Add<MarketplaceOffer>(MarketplaceOffer.RpcDeserializer, null);
        BitStreamCodec.Add<MarketplaceCategory>(MarketplaceCategory.RpcDeserializer, null);
        BitStreamCodec.Add<MTXWalletSummary>(MTXWalletSummary.RpcDeserializer, null);
        BitStreamCodec.Add<MTXWalletBalance>(MTXWalletBalance.RpcDeserializer, null);
    }

    /// <summary>
    /// Null until the server has sent that wallet.
    /// </summary>
    public MTXWalletSummary AccountWallet
    {
        get
        {
            if (Wallets == null || !Wallets.ContainsKey(MTXWalletIDType.ACCOUNT))
            {
                return null;
            }
            return Wallets[MTXWalletIDType.ACCOUNT];
        }
    }

    public MTXWalletSummary CharacterWallet
    {
        get
        {
            if (Wallets == null || !Wallets.ContainsKey(MTXWalletIDType.CHARACTER))
            {
                return null;
            }
            return Wallets[MTXWalletIDType.CHARACTER];
        }
    }

    /// <summary>
    /// p is the point-of-sale name, the same key that ReceivePointOfSale stores under.
    /// </summary>
    public MarketplaceCatalog GetPointOfSale(string p)
    {
        if (p == null || PointOfSaleCache == null)
        {
            return null;
        }

        MarketplaceCatalog point_of_sale;
        if (!PointOfSaleCache.TryGetValue(p, out point_of_sale))
        {
            return null;
        }
        return point_of_sale;
    }

    public bool TryGetPointOfSale(string p, out MarketplaceCatalog point_of_sale)
    {
        point_of_sale = GetPointOfSale(p);
        if (point_of_sale != null)
        {
            return true;
        }
        return false;
    }

    public IEnumerable<KeyValuePair<string, MarketplaceCatalog>> GetAllPointsOfSale
    {
        get
        {
            // Unlike the other accessors there is no null check, so this must be enumerated only
            // after Awake has created the cache.
            foreach (var pair in PointOfSaleCache)
            {
                yield return pair;
            }
        }
    }

    public int GetNumPointsOfSale()
    {
        if (PointOfSaleCache == null)
        {
            return 0;
        }

        return PointOfSaleCache.Count;
    }

    public MTXSku GetSkuByItemExternalId(string p, string item_id)
    {
        if (p == null || item_id == null)
        {
            return null;
        }

        MarketplaceCatalog point_of_sale = GetPointOfSale(p);
        if (point_of_sale == null)
        {
            return null;
        }
        return point_of_sale.GetSkuByItemExternalId(item_id);
    }

    public string GetPointOfSaleNameBySku(MTXSku sku)
    {
        if (sku == null || PointOfSaleCache == null)
        {
            return null;
        }

        // Returns the first catalog name containing the sku; dictionary order is not defined, so
        // when several catalogs hold it, which name comes back is not fixed.
        return PointOfSaleCache
            .Where(p => p.Value.ContainsSku(sku))
            .Select(b => b.Key)
            .FirstOrDefault();
    }

    public Dictionary<string, ReadOnlyCollection<MTXSku>> GetAllPromotedSkus
    {
        get
        {
            if (PointOfSaleCache == null)
            {
                return null;
            }

            // A new dictionary on each access, but its values are the catalogs' own PromotedSkus
            // collections.
            var ret = new Dictionary<string, ReadOnlyCollection<MTXSku>>();
            foreach (KeyValuePair<string, MarketplaceCatalog> pair in PointOfSaleCache)
            {
                ret.Add(pair.Key, pair.Value.PromotedSkus);
            }
            return ret;
        }
    }

    public bool IsMakingPurchase
    {
        // True from the moment PurchaseSku stores callbacks until a response RPC or a caught
        // exception clears them.
        get { return PurchaseCallbacks != null; }
    }

    /// <param name="success">Called if the purchase successfully completes</param>
    /// <param name="failure">Called if the purchase fails due to an incomplete condition (for example if the character logs out)</param>
    public void PurchaseSku(MTXWalletIDType wallet, string p, MTXSku sku, MarketplaceOffer sku_price, Action success, Action<MarketplaceError> failure)
    {
        // Each failed check reports through failure, if one was given, and sends nothing: purchase
        // pending, shop or wallet missing, sku not in that shop, price not valid for the sku,
        // funds too low. The RPC carries the sku id and price reference, not the objects.
        try
        {
            if (IsMakingPurchase)
            {
                if (failure != null)
                {
                    failure(MarketplaceError.ALREADY_MAKING_PURCHASING);
                }
                return;
            }

            MarketplaceCatalog point_of_sale = GetPointOfSale(p);
            MTXWalletSummary wallet_obj = GetWallet(wallet);
            if (point_of_sale == null || wallet_obj == null)
            {
                if (failure != null)
                {
                    failure(MarketplaceError.SHOP_UNAVAILABLE);
                }
                return;
            }

            if (!point_of_sale.ContainsSku(sku))
            {
                if (failure != null)
                {
                    failure(MarketplaceError.INVALID_SKU);
                }
                return;
            }

            if (!sku.IsValidPrice(sku_price))
            {
                if (failure != null)
                {
                    failure(MarketplaceError.INVALID_PRICE);
                }
                return;
            }

            if (!wallet_obj.CanPurchaseSku(sku_price))
            {
                if (failure != null)
                {
                    failure(MarketplaceError.INSUFFICIENT_FUNDS);
                }
                return;
            }

            // Stored before the RPC so the response handler finds them; if the RPC throws, the
            // catch clears them again.
            PurchaseCallbacks = new MarketplaceCallback(success, failure);

            networkView.RPC("PurchaseSkuRPC", uLink.RPCMode.Server, wallet, p, sku.Id, sku_price.Reference);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            if (failure != null)
            {
                failure(MarketplaceError.CLIENT_ERROR);
            }
            // Clearing here keeps a failed send from blocking every later purchase.
            PurchaseCallbacks = null;
        }
    }

    [RPC]
    private void PurchaseSuccess()
    {
        PurchaseResponse();
    }

    [RPC]
    private void PurchaseFailure(MarketplaceError reason)
    {
        PurchaseResponse(reason);
    }

    private void PurchaseResponse(MarketplaceError? failure_reason = null)
    {
        // A null failure_reason means success; a reply with no pending purchase is logged and
        // dropped.
        if (PurchaseCallbacks == null)
        {
            Logger.ErrorConcat(
                GameEngineLog.MTX,
                "[MTX] Got Purchase",
                (failure_reason == null) ? "Success" : "Failure",
                " RPC when PurchaseCallbacks were null!");
            return;
        }

        try
        {
            if (failure_reason == null)
            {
                PurchaseCallbacks.Success();
            }
            else
            {
                PurchaseCallbacks.Failure(failure_reason.Value);
            }
        }
        finally
        {
            // Cleared even if a callback throws, so IsMakingPurchase cannot stay true.
            PurchaseCallbacks = null;
        }
    }

    public void RefreshWallets()
    {
        // A null timestamp is treated as tick 0, so the first call always sends.
        if (LastWalletRefresh == null)
        {
            LastWalletRefresh = new DateTime(0);
        }

        DateTime now = DateTime.UtcNow;
        // The limit is ten seconds: with the last refresh at t, a call at t+9s returns silently
        // and one at t+10s sends, since equal times do not count as greater.
        if ((LastWalletRefresh.Value.AddSeconds(10)) > now)
        {
            return;
        }
        LastWalletRefresh = now;
        networkView.RPC("RefreshWallets", uLink.RPCMode.Server);
    }

    /// <summary>
    /// With no argument the enum's zero value is used; absent wallets give null.
    /// </summary>
    public MTXWalletSummary GetWallet(MTXWalletIDType wallet = default(MTXWalletIDType))
    {
        if (Wallets == null || !Wallets.ContainsKey(wallet))
        {
            return null;
        }
        return Wallets[wallet];
    }

    private void Awake()
    {
        MTXDebugCommands.RegisterDebugCommands();
        // Capacity 2 matches the account and character wallet types read above.
        Wallets = new Dictionary<MTXWalletIDType, MTXWalletSummary>(2);
        PointOfSaleCache = new Dictionary<string, MarketplaceCatalog>();
        LastWalletRefresh = new DateTime(0);
        PurchaseCallbacks = null;

        // The delegate is kept so OnDestroy can remove the same instance;
        // ClientApplication.instance must exist by Awake.
        LightboxCloseCallback = delegate(object sender, EventArgs eventArgs)
            {
                LightboxClosed();
            };
        ClientApplication.instance.OnLightboxClose += LightboxCloseCallback;
    }

    private void OnDestroy()
    {
        if (LightboxCloseCallback != null)
        {
            ClientApplication.instance.OnLightboxClose -= LightboxCloseCallback;
        }
        LightboxCloseCallback = null;
    }

    private void LightboxClosed()
    {
        // force the client to update it's wallet data
        try
        {
            // Clearing the timestamp lifts the ten-second limit so the refresh is sent at once;
            // exceptions are logged rather than passed back to the event's raiser.
            LastWalletRefresh = null;
            RefreshWallets();
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    [RPC]
    private void ReceivePointOfSale(string name, MarketplaceCatalog point_of_sale)
    {
        // Replaces any earlier catalog of the same name, then sends MTXPointOfSaleUpdate with the
        // name to this GameObject and its children, with no receiver required.
        PointOfSaleCache[name] = point_of_sale;
        gameObject.BroadcastMessage(
            "MTXPointOfSaleUpdate",
            name,
            SendMessageOptions.DontRequireReceiver);
    }

    [RPC]
    private void ReceiveWallet(MTXWalletIDType wallet, MTXWalletSummary data)
    {
        // Replaces the cached wallet of that type and notifies this GameObject and its children
        // with the wallet type.
        Wallets[wallet] = data;
        gameObject.BroadcastMessage(
            "MTXWalletUpdate",
            wallet,
            SendMessageOptions.DontRequireReceiver);
    }

    private Dictionary<MTXWalletIDType, MTXWalletSummary> Wallets;

    private Dictionary<string, MarketplaceCatalog> PointOfSaleCache;

    private MarketplaceCallback PurchaseCallbacks;

    /// <summary>
    /// Null means the next RefreshWallets call sends immediately.
    /// </summary>
    private DateTime? LastWalletRefresh;

    private EventHandler LightboxCloseCallback;
}

/*
 * Drives the signed-in client's MTXProviderClient through the game server's RPCs. Writers
 * registered for the catalog and wallet types let the server send both, and the client reads them
 * with its own RpcDeserializers. The test sends a two-SKU catalogue and a 500-relic wallet. It
 * then checks, in order, three purchases refused on the client, a purchase confirmed from
 * UIPOSConfirmation, a second purchase refused while the first is pending, and the wallet after a
 * server failure. In finally, the screen's static SKU and the provider's private wallet and
 * point-of-sale caches are cleared.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using uLink;
using UnityEngine;
using Xunit;

// The shop of the signed-in client: MTXProviderClient.PurchaseSku and the purchase confirmation screen.
public class ShopTests
{
    // Purchases (MTXProviderClient.PurchaseSku, UIPOSConfirmation): an unknown SKU, a price the SKU does not offer, a
    // price above the wallet and a second purchase while one runs are refused on the client and send nothing; the
    // screen's confirmation sends PurchaseSkuRPC, and the wallet stays as the server gave it until the server answers.
    [Fact]
    public void OnlyAValidPurchaseReachesTheServerAndTheWalletWaitsForIt()
    {
        MTXProviderClient mtx = TestGame.User.GetComponent<MTXProviderClient>();
        // Offer references 11 and 12 cost 300 and 900 relics; against the 500-relic wallet, SKU 1
        // is affordable and SKU 3 is not.
        MarketplaceOffer relics300 = Offer(11, 300), relics900 = Offer(12, 900);
        // Each entry pairs the client's reader with a writer in this file, so the two must keep
        // the same field order.
        BitStreamCodec.Add<MarketplaceCatalog>(MarketplaceCatalog.RpcDeserializer, WriteCatalog);   // the server's side of the wire
        BitStreamCodec.Add<MTXWalletSummary>(MTXWalletSummary.RpcDeserializer, WriteWallet);
        TestGame.Game.SendRPC(TestGame.UserViewID, "ReceivePointOfSale", "catalogue", new MarketplaceCatalog(new List<MTXSku> { Sku(1, relics300), Sku(3, relics900) }, null));
        TestGame.Game.SendRPC(TestGame.UserViewID, "ReceiveWallet", MTXWalletIDType.ACCOUNT, Wallet(500));
        GameObject screen = new GameObject("UIPOSConfirmation");
        screen.SetActive(false);
        screen.AddComponent<UIPOSConfirmation>().category = "POSConfirmation";
        try
        {
            // The two RPCs are handled asynchronously, so this waits up to 5 seconds for both
            // caches to fill.
            Assert.True(EngineHost.RunUntil(() => mtx.GetWallet(MTXWalletIDType.ACCOUNT) != null && mtx.GetPointOfSale("catalogue") != null, 5));
            MTXSku sku = mtx.GetPointOfSale("catalogue").GetSku(1), dear = mtx.GetPointOfSale("catalogue").GetSku(3);
            List<MarketplaceError> refused = new List<MarketplaceError>();
            // The snapshot makes SentSince ignore every RPC the server had already received.
            GameServer.ReceivedRpc[] before = TestGame.Game.ReceivedRpcs;
            // These calls are refused in turn: SKU 2 is not in the catalogue (INVALID_SKU); SKU 1
            // is offered with reference 13, which it does not list (INVALID_PRICE); SKU 3 costs
            // 900 against 500 (INSUFFICIENT_FUNDS). The list is compared in that order.
            mtx.PurchaseSku(MTXWalletIDType.ACCOUNT, "catalogue", Sku(2, relics300), relics300, null, refused.Add);
            mtx.PurchaseSku(MTXWalletIDType.ACCOUNT, "catalogue", sku, Offer(13, 300), null, refused.Add);
            mtx.PurchaseSku(MTXWalletIDType.ACCOUNT, "catalogue", dear, dear.PriceStrategies[0], null, refused.Add);
            Assert.Equal(new[] { MarketplaceError.INVALID_SKU, MarketplaceError.INVALID_PRICE, MarketplaceError.INSUFFICIENT_FUNDS }, refused);
            // Waits half a second to show that nothing was sent.
            Assert.Null(TestGame.SentSince(before, "PurchaseSkuRPC", 0.5));

            UIPOSConfirmation.gameItemSKU = sku;
            screen.SetActive(true);
            // The condition never holds, so this only runs frames for 0.3 seconds while the screen
            // starts up.
            EngineHost.RunUntil(() => false, 0.3);
            screen.SendMessage("ConfirmPurchase");
            // The expected arguments are the wallet, the catalogue, SKU id 1 and offer reference
            // 11; the ?. makes a missing RPC fail the comparison instead of throwing.
            Assert.Equal(new object[] { MTXWalletIDType.ACCOUNT, "catalogue", 1L, 11L }, TestGame.SentSince(before, "PurchaseSkuRPC")?.args);
            before = TestGame.Game.ReceivedRpcs;
            // The confirmed purchase is still pending, so this one is refused with
            // ALREADY_MAKING_PURCHASING.
            mtx.PurchaseSku(MTXWalletIDType.ACCOUNT, "catalogue", sku, sku.PriceStrategies[0], null, refused.Add);
            Assert.Equal(MarketplaceError.ALREADY_MAKING_PURCHASING, refused.Last());
            Assert.Null(TestGame.SentSince(before, "PurchaseSkuRPC", 0.5));
            // While the purchase is pending, the balance stays at the server's 500.
            Assert.Equal(500u, mtx.GetWallet(MTXWalletIDType.ACCOUNT).GetBalance(MTXCurrency.RMTC));

            TestGame.Game.SendRPC(TestGame.UserViewID, "PurchaseFailure", MarketplaceError.SERVER_ERROR);
            // The failure ends the pending purchase, and the wallet is still 500 afterwards.
            Assert.True(EngineHost.RunUntil(() => !mtx.IsMakingPurchase, 5));
            Assert.Equal(500u, mtx.GetWallet(MTXWalletIDType.ACCOUNT).GetBalance(MTXCurrency.RMTC));
        }
        finally
        {
            Object.Destroy(screen);
            UIPOSConfirmation.gameItemSKU = null;
            foreach (string cache in new[] { "Wallets", "PointOfSaleCache" })
                ((IDictionary)typeof(MTXProviderClient).GetField(cache, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mtx)).Clear();
        }
    }

    static MarketplaceOffer Offer(long reference, double relics)
    {
        // Every offer is priced in RMTC; only the reference and the amount vary.
        return new MarketplaceOffer(reference, MTXCurrency.RMTC, relics, false, null, null, false);
    }

    static MTXSku Sku(long id, MarketplaceOffer price)
    {
        // A SKU with a single price and a single item, whose texts are derived from its id.
        return new MTXSku(id, "sku-" + id, "Item " + id, null, null, null, null, null, null, null, new List<MarketplaceOffer> { price },
            new[] { new MarketplaceItem("Item " + id, 1, "item-" + id) });
    }

    static MTXWalletSummary Wallet(uint relics)
    {
        return new MTXWalletSummary(new List<MTXWalletBalance> { new MTXWalletBalance(MTXCurrency.RMTC, relics) });
    }

    // The server's writers, in the order the client's RpcDeserializers read.
    static void WriteCatalog(BitStream stream, object value, params object[] options)
    {
        MarketplaceCatalog catalog = (MarketplaceCatalog)value;
        // Each list is preceded by its count, which tells the reader how many entries follow.
        stream.WriteInt32(catalog.Skus.Count);
        foreach (MTXSku sku in catalog.Skus)
        {
            stream.WriteInt64(sku.Id);
            foreach (string text in new[] { sku.ExternalId, sku.Name, sku.Tooltip, sku.ShortDesc, sku.DetailDesc }) stream.WriteString(text);
            // The three nullable counts go through the generic Write.
            foreach (uint? count in new[] { sku.PlayerPurchaseLimit, sku.PlayerPurchasedAmount, sku.CurrentRegionStock }) stream.Write(count);
            // The boolean after the counts is always written as false.
            stream.WriteBoolean(false);
            stream.WriteInt32(sku.PriceStrategies.Count);
            foreach (MarketplaceOffer offer in sku.PriceStrategies)
            {
                stream.WriteInt64(offer.Reference);
                stream.Write(offer.Currency);
                stream.WriteDouble(offer.Amount);
                stream.WriteBoolean(offer.IsPromoted);
                stream.WriteString(offer.PromotionDesc);
                stream.Write(offer.OriginalAmount);
                stream.WriteBoolean(offer.IsMembersDiscounted);
            }
            stream.WriteInt32(sku.Items.Length);
            foreach (MarketplaceItem item in sku.Items)
            {
                stream.WriteString(item.Name);
                stream.WriteUInt32(item.Quantity);
                stream.WriteString(item.ItemExternalId);
            }
        }
        // A final count of zero follows the SKUs, whatever the catalog holds.
        stream.WriteInt32(0);
    }

    static void WriteWallet(BitStream stream, object value, params object[] options)
    {
        MTXWalletSummary wallet = (MTXWalletSummary)value;
        // The balance count comes first, then a currency and amount pair for each balance.
        stream.WriteInt32(wallet.Balances.Count);
        foreach (MTXWalletBalance balance in wallet.Balances)
        {
            stream.Write(balance.Currency);
            stream.WriteUInt32(balance.Balance);
        }
    }
}

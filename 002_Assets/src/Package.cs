/*
 * Owner-synced description of one purchasable package: text ids for its titles, quantity, external
 * id, currency and price.
 */
using System;
using PropertySystem;

[Serializable]
public class Package
{
	[SyncedProperty (PropertySync.syncOwner)] public string id;
	[SyncedProperty (PropertySync.syncOwner)] public string titleTextID;
	[SyncedProperty (PropertySync.syncOwner)] public string subTitleTextID;
	[SyncedProperty (PropertySync.syncOwner)] public int quantity;
    [SyncedProperty (PropertySync.syncOwner)] public string externalID;
    [SyncedProperty (PropertySync.syncOwner)] public string currencyCode;
    /// <summary>
    /// The price is stored in cents, so 499 stands for 4.99 in currencyCode.
    /// </summary>
    [SyncedProperty (PropertySync.syncOwner)] public int price;  // in cents format!
}

/*
 * Serializable data shapes for a player's owned items. InventoryItem records one owned item as a
 * uid, a count and a newly-acquired flag. Inventory groups such records into one array per item
 * category, alongside the player's loadouts. Every field carries a PropertySystem.SyncProperty
 * attribute, and each Inventory field also has a VersionListener, so those flags govern how each
 * one is synced and saved.
 */
using System;

[System.Serializable]
public class InventoryItem
{
    #region Versioning System

    /// <summary>
    /// The only field here tagged ItemDB; it holds the item database uid of the owned item.
    /// </summary>
    [PropertySystem.SyncProperty(PropertySystem.PropertyFlags.syncOwner | PropertySystem.PropertyFlags.save), ItemDB]
    public int uid;

    [PropertySystem.SyncProperty(PropertySystem.PropertyFlags.syncOwner | PropertySystem.PropertyFlags.save)]
    public int count;

    [PropertySystem.SyncProperty(PropertySystem.PropertyFlags.syncOwner | PropertySystem.PropertyFlags.save)]
    public bool isNewlyAcquired;

    #endregion
}

[System.Serializable]
public class Inventory
{
    #region Versioning System

    /// <summary>
    /// The category arrays have no field initializer, so an Inventory constructed in code holds
    /// null for each of them until one is assigned.
    /// </summary>
    [PropertySystem.SyncProperty(PropertySystem.PropertyFlags.syncOwner | PropertySystem.PropertyFlags.save), PropertySystem.VersionListener]
    public InventoryItem[] bots;
    //  Skins
    [PropertySystem.SyncProperty(PropertySystem.PropertyFlags.syncOwner | PropertySystem.PropertyFlags.save), PropertySystem.VersionListener]
    public InventoryItem[] skins;
    // Tints
    [PropertySystem.SyncProperty(PropertySystem.PropertyFlags.syncOwner | PropertySystem.PropertyFlags.save), PropertySystem.VersionListener]
    public InventoryItem[] tints;
    // Boosters
    [PropertySystem.SyncProperty(PropertySystem.PropertyFlags.syncOwner | PropertySystem.PropertyFlags.save), PropertySystem.VersionListener]
    public InventoryItem[] boosters;
    // Collectibles
    [PropertySystem.SyncProperty(PropertySystem.PropertyFlags.syncOwner | PropertySystem.PropertyFlags.save), PropertySystem.VersionListener]
    public InventoryItem[] collectibles;
    // Consumables
    [PropertySystem.SyncProperty(PropertySystem.PropertyFlags.syncOwner | PropertySystem.PropertyFlags.save), PropertySystem.VersionListener]
    public InventoryItem[] consumables;
    // PowerCores
    [PropertySystem.SyncProperty(PropertySystem.PropertyFlags.syncOwner | PropertySystem.PropertyFlags.save), PropertySystem.VersionListener]
    public InventoryItem[] powerCores;
    // Titles
    [PropertySystem.SyncProperty(PropertySystem.PropertyFlags.syncOwner | PropertySystem.PropertyFlags.save), PropertySystem.VersionListener]
    public InventoryItem[] titles;
    // BotUpgrade
    [PropertySystem.SyncProperty(PropertySystem.PropertyFlags.syncOwner | PropertySystem.PropertyFlags.save), PropertySystem.VersionListener]
    public InventoryItem[] upgrades;

    /// <summary>
    /// Unlike the item arrays, this uses PropertyFlags.all rather than syncOwner with save, and it
    /// starts as an empty array rather than null.
    /// </summary>
    [PropertySystem.SyncProperty(PropertySystem.PropertyFlags.all), PropertySystem.VersionListener]
    public LoadOut[] loadOut = new LoadOut[0];
    #endregion
}

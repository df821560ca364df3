/*
 * Serializable loadout record: one bot with its skin and tint, plus arrays of consumables, shields
 * and power cores, every field tagged SyncVar(SyncType.all), the local aliases for
 * PropertySystem's SyncProperty and PropertyFlags.
 */
using System;
using UnityEngine;
using WelreLia;
using PropertySystem;
using SyncType = PropertySystem.PropertyFlags;
using SyncVar = PropertySystem.SyncPropertyAttribute;

[System.Serializable]
public class LoadOut
{
    [SyncVar(SyncType.all), ItemDB]
    public Bot uid;
    [SyncVar(SyncType.all)]
    public Skin skin;
    [SyncVar(SyncType.all)]
    public Tint tint;
    [SyncVar(SyncType.all)]
    public Consumable[] consumables;
    [SyncVar(SyncType.all)]
    public Shield[] shields;
    [SyncVar(SyncType.all)]
    public PowerCores[] powerCores;
    /// <summary>
    /// The probe defaults to an InventoryItem with uid -1, count 0 and isNewlyAcquired false.
    /// </summary>
    [SyncVar(SyncType.all)]
    public InventoryItem probe = new InventoryItem { uid = -1 };
}

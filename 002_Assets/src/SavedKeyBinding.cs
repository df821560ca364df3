/*
 * One saved key binding: an input context, a byte command and a short key code, each synced to the
 * owner and saved.
 */
using PropertySystem;
using System;
using UnityEngine;

/// <summary>
/// Savable key-binding representation.
/// </summary>
[Serializable]
public class SavedKeyBinding
{
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public InputToAction.InputContext contextIndex;
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public byte command;
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public short key;
}

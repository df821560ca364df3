/*
 * Declares the account-level record that the property system fills and persists, plus the
 * matchmaking history it holds. Each field's SyncProperty scope, built from PropertyFlags, sets
 * how that field is handled.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using PropertySystem;
using UnityEngine;

[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification="This class is instantiated via reflection by the PropertyManager.")] 
[Serializable]
public class AccountData : PropertyHolder
{
    [SyncProperty(PropertyFlags.save)] public int saveSequenceNumber = 0;

    // Session data 
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)] public Options m_Options = new Options(); // Account data is now the owner of all options.

    [SyncProperty(PropertyFlags.save)] public MatchmakingData skillScoreData = new MatchmakingData();

    [SyncProperty(PropertyFlags.syncAll)] public FounderLevel founderLevel;

    /// <summary>
    /// Both wallet fields have no initializer, so they are null on a fresh record, unlike m_Options
    /// and skillScoreData, which are always constructed.
    /// </summary>
    [SyncProperty(PropertyFlags.save)]
    public MTXWalletUpdate[] MTXWalletUpdates;
    [SyncProperty(PropertyFlags.save)]
    public MTXWalletUpdateTransaction MTXPendingWalletUpdateTransaction;
}

[Serializable]
public class MatchmakingData
{
    [SyncProperty(PropertyFlags.save)]
    public float[] skillScoreHistory;
}

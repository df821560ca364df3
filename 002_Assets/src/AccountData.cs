using System;
using System.Diagnostics.CodeAnalysis;
using PropertySystem;
using UnityEngine;

[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification="This class is instantiated via reflection by the PropertyManager.")] 
[Serializable]
public class AccountData : PropertyHolder
{
    /// <summary>
    /// This is saved but not synced.
    /// </summary>
    [SyncProperty(Cnt.save)] public int saveSequenceNumber = 0;

    // Session data 
    [SyncProperty(Cnt.syncOwner | Cnt.save)] public Options m_Options = new Options(); // Account data is now the owner of all options.

    [SyncProperty(Cnt.save)] public MatchmakingData skillScoreData = new MatchmakingData();

    /// <summary>
    /// This is synced to all clients but never saved.
    /// </summary>
    [SyncProperty(Cnt.syncAll)] public FounderLevel founderLevel;

    [SyncProperty(Cnt.save)]
    public MTXWalletUpdate[] MTXWalletUpdates;
    [SyncProperty(Cnt.save)]
    public MTXWalletUpdateTransaction MTXPendingWalletUpdateTransaction;
}

[Serializable]
public class MatchmakingData
{
    [SyncProperty(Cnt.save)]
    public float[] skillScoreHistory;
}

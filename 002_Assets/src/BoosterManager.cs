/*
 * Gives client code static access to booster catalogue lookups, the owner's booster inventory and
 * booster activation. Awake stores the component in a static Instance. The instance-based wrappers
 * (lookup, listing, activation, cancellation and job queries) forward to it, so they need Awake to
 * have run first, which IsRunning reports. The inventory wrappers read PlayerInventory directly
 * instead. Activation and cancellation go to the server as RPCs, while "is active" and "time
 * remaining" are read from the hangar's booster jobs in progress for the owner network user.
 */
using UnityEngine;
using Logging;

public class BoosterManager : uLink.MonoBehaviour
{
    private static BoosterManager Instance = null;

    public void Awake()
    {
        // The latest Awake wins; a second instance replaces the first in the static field.
        Instance = this;
    }

    private BoosterData _GetBooster(int uid)
    {
        BoosterData booster = GameItemDatabase.GetItem<BoosterData>(uid);
        // Uses the Unity object truth test, so an unknown uid, for which the database returns
        // null, takes this branch.
        if (!booster)
        {
            Logger.Warning(GameLog.MANAGERS, "Failed to find Booster with guid " + uid.ToString("X") + ", returning null");
            return null;
        }

        return booster;
    }

    public static BoosterData GetBooster(int uid)
    {
        return Instance._GetBooster(uid);
    }

    public static bool IsRunning()
    {
        return Instance != null;
    }

    private int[] _GetAllBoosters()
    {
        var boosters = GameItemDatabase.GetItemsInSection<BoosterData>(typeof(WelreLia.Booster));

        var uids = new int[boosters.Length];

        for (int i = 0; i < boosters.Length; ++i)
        {
            // The result keeps the database's section order, with one uid per catalogue entry
            // found.
            uids[i] = boosters[i].GetItemUID();
        }

        return uids;
    }

    private void _ActivateBooster(int boosterUID)
    {
        NetworkUserClient localNetworkUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        // With no owner network user the request is dropped without a log or return value.
        if (localNetworkUser)
        {
            networkView.RPC("ActivateBooster", uLink.RPCMode.Server, boosterUID);
        }
    }

    private void _CancelBooster(int boosterUID)
    {
        NetworkUserClient localNetworkUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        if (localNetworkUser)
        {
            networkView.RPC("CancelBooster", uLink.RPCMode.Server, boosterUID);
        }
    }

    private bool _IsBoosterActive(NetworkUserClient hangar, int id)
    {
        bool isActive = false;
        var jobs = HangarManagerClient.GetBoostersJobsInProgress(hangar);
        // Every job is scanned with no early exit; the result is true if any job carries this
        // booster id.
        foreach (var job in jobs)
        {
            if (job.boosterid == id)
            {
                isActive = true;
            }
        }

        return isActive;
    }

    /// <summary>
    /// Returns the time remaining for an active booster in seconds
    /// </summary>
    private int _GetBoosterTimeRemaining(NetworkUserClient hangar, int id)
    {
        int timeRemaining = 0;
        var jobs = HangarManagerClient.GetBoostersJobsInProgress(hangar);
        // If several jobs share the id, the last one's time is returned; with no match the result
        // is 0.
        foreach (var job in jobs)
        {
            if (job.boosterid == id)
            {
                timeRemaining = job.time;
            }
        }

        return timeRemaining;
    }

    public static int[] GetAllBoosters()
    {
        return Instance._GetAllBoosters();
    }

    public static int[] GetAllBoostersInInventory()
    {
        var boosters = PlayerInventory.Boosters();
        var uids = new int[boosters.Count];
        int c = 0;
        // Copies each inventory entry's uid in enumeration order, so an item listed twice appears
        // twice.
        foreach (InventoryItem item in boosters)
        {
            uids[c++] = item.uid;
        }

        return uids;
    }

    public static int GetBoosterCountInInventory(int uid)
    {
        // The int is cast straight to the WelreLia.Booster enum, so a uid with no named member is
        // passed through unchanged.
        return PlayerInventory.BoosterCount((WelreLia.Booster)uid);
    }

    public static bool HasBoosterInInventory(int uid)
    {
        return PlayerInventory.HasBooster((WelreLia.Booster)uid);
    }

    public static void ActivateBooster(int boosterUID)
    {
        Instance._ActivateBooster(boosterUID);
    }

    public static void CancelBooster(int id)
    {
        Instance._CancelBooster(id);
    }

    public static bool IsBoosterActive(int id)
    {
        return Instance._IsBoosterActive(RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser, id);
    }

    public static int GetBoosterTimeRemaining(int id)
    {
        return Instance._GetBoosterTimeRemaining(RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser, id);
    }
}

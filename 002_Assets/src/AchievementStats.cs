/*
 * Serializable record of one achievement: an id, a newly-acquired flag and a progress array, each
 * synced to the owner and saved.
 */
using System;
using PropertySystem;
using UnityEngine;

[Serializable]
public class AchievementStats
{
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public int m_Uid;
    [SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public bool isNewlyAcquired;
    [Crt, SyncProperty(PropertyFlags.syncOwner | PropertyFlags.save)]
    public float[] m_Progress = new float[0];
}

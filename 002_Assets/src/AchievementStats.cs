using System;
using PropertySystem;
using UnityEngine;

[Serializable]
public class AchievementStats
{
    [Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
    public int m_Uid;
    [Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
    public bool isNewlyAcquired;
    [Crt, Cpt(PropertyFlags.syncOwner | PropertyFlags.save)]
    public float[] m_Progress = new float[0];
}

using System;
using PropertySystem;
using UnityEngine;

[Serializable]
public class AchievementStats
{
    [Cpt(Cnt.syncOwner | Cnt.save)]
    public int m_Uid;
    [Cpt(Cnt.syncOwner | Cnt.save)]
    public bool isNewlyAcquired;
    [Crt, Cpt(Cnt.syncOwner | Cnt.save)]
    public float[] m_Progress = new float[0];
}

using UnityEngine;

/// <summary>A player's last death: who dealt it.</summary>
public class DeathData
{
    public GameObject m_Dealer;
}

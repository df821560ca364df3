/*
 * Serializable counts of three inventory item kinds: mining towers, turrets and med bays.
 */
using talneria;
using UnityEngine;

[System.Serializable]
public class InvData
{
    public int m_invMiningTowerCount;    
    public int m_invTurretCount;
    public int m_invMedBayCount;
}

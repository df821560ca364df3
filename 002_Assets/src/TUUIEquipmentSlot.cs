/*
 * Only holds inspector references for a slot's charging visuals and icon colours; Start and Update
 * do nothing.
 */
using UnityEngine;

public class TUUIEquipmentSlot : MonoBehaviour
{
    public GameObject charging;
    public GameObject chargingBorder;
    public GameObject redGlow;
    
    public GameObject icon;
    public Color iconAvailable;
    public Color iconCharging;
    
    void Start()
    {
    }

    void Update()
    {
    }
}

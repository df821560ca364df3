/*
 * Each frame, pulls pending hit directions and damages from IGameUI and spawns one marker per
 * direction under this object. The damage thresholds pick the marker's size. Each marker gets its
 * hit direction and an initial rotation, and then both lists are cleared.
 */
using UnityEngine;
using System.Collections.Generic;

public class TUUIDirectionalHitmarks : MonoBehaviour
{ 
    public GameObject smallHitmarkInstancePrefab;
    public GameObject mediumHitmarkInstancePrefab;
    public GameObject largeHitmarkInstancePrefab;
    public float mediumDamageLowLimit;
    public float largeDamageLowLimit;
    public float hitOffset = -90;

    ThirdPersonCamera m_ThirdPersonCamera;

    void Start()
    {
        GameObject playerCamera = Camera.main.gameObject;
        m_ThirdPersonCamera = playerCamera.GetComponent<ThirdPersonCamera>();
    }

    void Update()
    {
        List<float> mHitmarkDirectionList = IGameUI.GetDirectionHitmarkList();
        List<float> mHitmarkDamageList = IGameUI.GetDamageHitmarkList();

        // Both lists are read by the same index, so the damage list must be at least as long as
        // the direction list. Nothing spawns while the damage list is empty.
        if (mHitmarkDamageList.Count > 0)
        {
            for (int i = 0; i < mHitmarkDirectionList.Count; i++)
            {
                float targetRotation = MathExtensions.WrapAngleDegreesSigned(mHitmarkDirectionList[i] - m_ThirdPersonCamera.transform.rotation.eulerAngles.y);

                GameObject hitMarkObj;
                GameObject instanceTotest;                

                // The thresholds are strict. With medium 10 and large 50, damage 50 picks medium,
                // 50.1 picks large, and damage at or below 10 picks small.
                if (mHitmarkDamageList[i] > largeDamageLowLimit)
                {
                    hitMarkObj = largeHitmarkInstancePrefab;
                }
                else
                if (mHitmarkDamageList[i] > mediumDamageLowLimit)
                {
                    hitMarkObj = mediumHitmarkInstancePrefab;
                }
                else
	            {
                    hitMarkObj = smallHitmarkInstancePrefab;
	            }

                instanceTotest = NGUITools.AddChild(this.gameObject, hitMarkObj);

                TUUIDirectionalHitmarkInstance hitInstance = instanceTotest.GetComponentInChildren<TUUIDirectionalHitmarkInstance>();

                hitInstance.hit = mHitmarkDirectionList[i];

                // Sets the starting angle on the spawned root before the instance's own Update
                // begins turning its parent.
                instanceTotest.transform.localRotation = Quaternion.Euler(0, 0, -targetRotation);
            }

            // Clearing both lists after spawning stops the same hits from spawning again next
            // frame.
            IGameUI.ClearDamageHitmarkList();
            IGameUI.ClearDirectionHitmarkList();
        }
    }
}

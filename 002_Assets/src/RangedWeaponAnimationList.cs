/*
 * ScriptableObject asset holding the AnimationData for a ranged weapon's fire, side-fire, reload
 * and charge actions.
 */
using UnityEngine;

[System.Serializable]
public class RangedWeaponAnimationList:ScriptableObject 
{
	public AnimationData m_Fire;
	public AnimationData m_FireLoop;
	public AnimationData m_FireLeft;
	public AnimationData m_FireRight;
	public AnimationData m_Reload;
	public AnimationData m_Charge;
	public AnimationData m_ChargeLoop;
	public AnimationData m_ChargeFire;
}

/*
 * Shows its asset container only while the player's current weapon slot equals this bar's slot,
 * calling SetActive only when the state must change. The manager sets both hidden fields.
 */
using UnityEngine;

public class TUUIWeaponChargeBarBase : MonoBehaviour
{
	[HideInInspector]
	public int m_WeaponSlot;
	[HideInInspector]
	public TUUIPlayerCombat m_PlayerCombatComponent;

	public GameObject m_AssetsContainer;
	

	protected virtual void Update()
	{
		if(m_PlayerCombatComponent.m_CurrentWeaponSlot == m_WeaponSlot)
		{
			if(!m_AssetsContainer.activeSelf)
			{
				m_AssetsContainer.SetActive(true);
			}
		}
		else
		{
			if(m_AssetsContainer.activeSelf)
			{
				m_AssetsContainer.SetActive(false);
			}
		}
	}
}

/*
 * Drives an overheat gauge from the weapon's charge overheat factor. The arrow turns to the
 * maximum rotation times the factor, and the factor also feeds the colour tween. E.g. a maximum of
 * 180 and a factor of 0.5 give 90 degrees.
 */
using UnityEngine;

public class TUUIOverheatBar : TUUIWeaponChargeBarBase
{
	public float m_OverheatArrowMaxRotation;

	public float m_OverheatArrowStartFlashingRotation;

	public GameObject m_ArrowRotationObject;

	public GameObject m_OverheatBarIcon;

	public TweenColor m_ColourTween;

	private bool m_OverheatIconActive;

	protected override void Update()
	{
		base.Update();
		WeaponControlClient weaponControlClient = m_PlayerCombatComponent.weaponControlClient;
		float num = 0f;
		num = m_OverheatArrowMaxRotation * weaponControlClient.ChargeOverheatFactor;
		m_ArrowRotationObject.transform.localRotation = Quaternion.Euler(0f, 0f, num);
		m_ColourTween.overrideValue = weaponControlClient.ChargeOverheatFactor;
		// The icon is shown below the threshold rotation and hidden above it; exactly at the
		// threshold nothing changes.
		if (num < m_OverheatArrowStartFlashingRotation)
		{
			m_OverheatBarIcon.SetActive(true);
			m_OverheatIconActive = true;
		}
		if (num > m_OverheatArrowStartFlashingRotation && m_OverheatIconActive)
		{
			m_OverheatBarIcon.SetActive(false);
			m_OverheatIconActive = false;
		}
	}
}

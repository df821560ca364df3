/*
 * Serializable per-weapon camera settings: base and aim offsets that each carry an active flag,
 * plus a smoothing factor and an option to remove the player once aimed.
 */
using UnityEngine;

[System.Serializable]
public class WeaponCameraOffsetInfo : CameraOffsetInfo
{
	public bool m_Active;
}

[System.Serializable]
public class CameraModifierInfo
{
	public WeaponCameraOffsetInfo m_BaseCameraOffsets	= new WeaponCameraOffsetInfo();
	public WeaponCameraOffsetInfo m_AimCameraOffsets	= new WeaponCameraOffsetInfo();
	
	public float		m_Smoothing						= 10.0f;
	public bool			m_RemovePlayerOnceAimed			= false;
}

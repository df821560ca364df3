/*
 * Serializable inverse-kinematics settings for a weapon: where the weapon attaches, and separate
 * yaw and pitch adjustments. Each adjustment holds an angle range and, for each end of that range,
 * a spine rotation amount and elbow and hand targets. IKInfo builds its own two adjustment objects
 * in the constructor. Copy then overwrites their values from another IKInfo, so an instance can be
 * taken from master data and changed on the fly without touching the source.
 */
using UnityEngine;

[System.Serializable]
public class IKTargetAdjust
{
	// Weapon position for each direction type
	// ---------------------------------------
	public float	m_SpineRotationAmountAtMin;
	public float	m_SpineRotationAmountAtMax;
	
	/// <summary>
	/// The ends of the angle range that the AtMin and AtMax values belong to; the constructor
	/// defaults give a minimum below the maximum.
	/// </summary>
	public float	m_MinAngle;
	public float	m_MaxAngle;

	public Vector3	m_ElbowTargetAtMin;
	public Vector3	m_HandTargetAtMin;
	
	public Vector3	m_ElbowTargetAtMax;
	public Vector3	m_HandTargetAtMax;
}

//  This is the master data from which we take copies and modify on the fly...
[System.Serializable]
public class IKInfo
{
	public Vector3	m_WeaponAttachPoint;
	public Vector3	m_WeaponAttachRotation;

	/// <summary>
	/// Always created by the constructor, so Copy can write into them without null checks on this
	/// side.
	/// </summary>
	public IKTargetAdjust	m_YawAdjust;
	public IKTargetAdjust	m_PitchAdjust;

	public IKInfo()
	{
		m_WeaponAttachPoint		= Vector3.zero;
		m_WeaponAttachRotation	= Vector3.zero;
		
		// YAW standar settings...
		m_YawAdjust = new IKTargetAdjust();
		
		m_YawAdjust.m_SpineRotationAmountAtMin		= 0.5f;
		m_YawAdjust.m_SpineRotationAmountAtMax		= 0.5f;

		// Default yaw range is -10 to 20, a span of 30.
		m_YawAdjust.m_MinAngle		= -10.0f;
		m_YawAdjust.m_MaxAngle		= 20.0f;

		// Set LEFT targets...
		m_YawAdjust.m_ElbowTargetAtMin	= Vector3.zero;
		m_YawAdjust.m_HandTargetAtMin	= Vector3.zero;
	
		// Set RIGHT targets...
		m_YawAdjust.m_ElbowTargetAtMax	= Vector3.zero;
		m_YawAdjust.m_HandTargetAtMax	= Vector3.zero;


		// PITCH standar settings...
		m_PitchAdjust = new IKTargetAdjust();

		m_PitchAdjust.m_SpineRotationAmountAtMin	= 0.5f;
		m_PitchAdjust.m_SpineRotationAmountAtMax	= 0.5f;

		// Pitch defaults to a wider range than yaw: -60 to 20, a span of 80, with the same 0.5
		// spine amount at both ends.
		m_PitchAdjust.m_MinAngle		= -60.0f;
		m_PitchAdjust.m_MaxAngle		= 20.0f;

		// Set LEFT targets...
		m_PitchAdjust.m_ElbowTargetAtMin	= Vector3.zero;
		m_PitchAdjust.m_HandTargetAtMin		= Vector3.zero;
	
		// Set RIGHT targets...
		m_PitchAdjust.m_ElbowTargetAtMax	= Vector3.zero;
		m_PitchAdjust.m_HandTargetAtMax		= Vector3.zero;
	}

	/// <summary>
	/// Copies value by value into this instance's existing adjustment objects instead of taking
	/// a_Copy's references, so the two instances never share an IKTargetAdjust and later edits to
	/// one leave the other alone. Vector3 is a struct, so the vector assignments copy too. a_Copy
	/// and both of its adjustments must be non-null.
	/// </summary>
	public void Copy( IKInfo	a_Copy)
	{
		m_WeaponAttachPoint		= a_Copy.m_WeaponAttachPoint;
		m_WeaponAttachRotation	= a_Copy.m_WeaponAttachRotation;
		
		m_YawAdjust.m_SpineRotationAmountAtMin		= a_Copy.m_YawAdjust.m_SpineRotationAmountAtMin;
		m_YawAdjust.m_SpineRotationAmountAtMax		= a_Copy.m_YawAdjust.m_SpineRotationAmountAtMax;
		m_YawAdjust.m_MinAngle		= a_Copy.m_YawAdjust.m_MinAngle;
		m_YawAdjust.m_MaxAngle		= a_Copy.m_YawAdjust.m_MaxAngle;
		m_YawAdjust.m_ElbowTargetAtMin	= a_Copy.m_YawAdjust.m_ElbowTargetAtMin;
		m_YawAdjust.m_HandTargetAtMin	= a_Copy.m_YawAdjust.m_HandTargetAtMin;
		m_YawAdjust.m_ElbowTargetAtMax	= a_Copy.m_YawAdjust.m_ElbowTargetAtMax;
		m_YawAdjust.m_HandTargetAtMax	= a_Copy.m_YawAdjust.m_HandTargetAtMax;

		// PITCH standar settings...
		m_PitchAdjust.m_SpineRotationAmountAtMin	= a_Copy.m_PitchAdjust.m_SpineRotationAmountAtMin;
		m_PitchAdjust.m_SpineRotationAmountAtMax	= a_Copy.m_PitchAdjust.m_SpineRotationAmountAtMax;
		m_PitchAdjust.m_MinAngle		= a_Copy.m_PitchAdjust.m_MinAngle;
		m_PitchAdjust.m_MaxAngle		= a_Copy.m_PitchAdjust.m_MaxAngle;
		m_PitchAdjust.m_ElbowTargetAtMin	= a_Copy.m_PitchAdjust.m_ElbowTargetAtMin;
		m_PitchAdjust.m_HandTargetAtMin		= a_Copy.m_PitchAdjust.m_HandTargetAtMin;
		m_PitchAdjust.m_ElbowTargetAtMax	= a_Copy.m_PitchAdjust.m_ElbowTargetAtMax;
		m_PitchAdjust.m_HandTargetAtMax		= a_Copy.m_PitchAdjust.m_HandTargetAtMax;
	}
}

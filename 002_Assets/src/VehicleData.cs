/*
 * Serializable tuning data for one vehicle: wheel friction, suspension, speeds, drag and mass,
 * steering, anti-roll bars, chassis lean and tilt, stunts, weapon rotation limits, lights, nitro,
 * terrain and slope handling, debug combat mode and audio distances. Field initializers set the
 * defaults, and the constructor assigns most fields again. Fields that the constructor leaves out,
 * such as m_StopSpeed, m_HandbrakeForceFactor and the idle audio distances, keep their initializer
 * values. The friction groups and speed arrays are not created here.
 */
using UnityEngine;

[System.Serializable]
public class ForwardWheelFrictionValues
{
	/// <summary>
	/// The fields mirror the parameters of Unity's WheelFrictionCurve: extremum slip and value,
	/// asymptote slip and value, and stiffness. Each value comes as a Max and Min pair, which
	/// default to the same number.
	/// </summary>
	public float m_FWFExtremumSlip = 1.0f;
	public float m_FWFExtremumValueMax = 250.0f;
	public float m_FWFExtremumValueMin = 250.0f;
	public float m_FWFAsymptoteSlip = 2.0f;
	public float m_FWFAsymptoteValueMax = 100.0f;
	public float m_FWFAsymptoteValueMin = 100.0f;
	public float m_FWFStiffness = 1.0f;
}

[System.Serializable]
public class SidewaysWheelFrictionValues
{
	/// <summary>
	/// Sideways counterpart of the forward friction values, with lower default values.
	/// </summary>
	public float m_SWFExtremumSlip = 1.0f;
	public float m_SWFExtremumValueMax = 100.0f;
	public float m_SWFExtremumValueMin = 100.0f;
	public float m_SWFAsymptoteSlip = 2.0f;
	public float m_SWFAsymptoteValueMax = 75.0f;
	public float m_SWFAsymptoteValueMin = 75.0f;
	public float m_SWFStiffness = 1.0f;			
}

[System.Serializable]
public class VehicleData
{
	/// <summary>
	/// Unity stores these enums as their underlying numbers, so reordering or renumbering members
	/// changes what saved data reads back as.
	/// </summary>
	public enum DriveTypes{FrontWheel, RearWheel, FrontAndRearWheels}
	public enum SteerTypes{FrontWheel, RearWheel, FrontAndRear_TightTurn}		
	/// <summary>
	/// Numbered from 1, so the default value 0 matches no member; the field below starts at
	/// OnGroundOnly to avoid that.
	/// </summary>
	public enum AntiRollType{GroundAndAir=1, OnGroundOnly=2}
	public enum LightOptions{BrakeLights, HeadLights, FlashingLights, AltFlashingLights }
	
	public bool m_SkidVFXWheelsOnly = false;
	public bool m_DisableWheelGraphicsVertialMovement = false;
	
	public ForwardWheelFrictionValues m_ForwardWheelFriction;
	public SidewaysWheelFrictionValues m_SidewaysWheelFriction;
	
	public bool m_AllowSuspensionAdjust = true;
	/// <summary>
	/// Front and rear suspension are set apart; the default rear spring of 9250 is half the front
	/// spring of 18500.
	/// </summary>
	public float m_SuspensionRangeFront = 0.1f;
	public float m_SuspensionRangeRear = 0.1f;
	public float m_SuspensionDamperFront = 50.0f;
    public float m_SuspensionDamperRear = 50.0f;
	public float m_SuspensionSpringFront = 18500;
    public float m_SuspensionSpringRear = 9250.0f;
	public float m_RollingFriction = 0.5f;
	public float m_StopSpeed = 0.125f;

	public float[] m_ForwardSpeeds;
	public float[] m_ReverseSpeeds;
	
	/// <summary>
	/// A multiplier for each axis in turn: 2 on x, 5 on y and 1 on z.
	/// </summary>
	public Vector3 m_DragMultiplier = new Vector3(2,5,1);
	public float m_RigidBodyMass = 2000.0f;
	public float m_AdditionalGravityFactor = 500.0f;
	
	public float m_EnginePowerFactor = 200.0f;
	public float m_EngineBrakePowerFactor = 200.0f;
	
	/// <summary>
	/// Flags that choose units: miles per hour for speeds and degrees for turns.
	/// </summary>
	public bool m_SpeedInMPH = true;
	public bool m_TurnInDegress = true;
	
	/// <summary>
	/// Turn limits, from a minimum of 10 to a maximum of 15.
	/// </summary>
	public float m_MaximumTurn = 15.0f;
	public float m_MinimumTurn = 10.0f;
	
	public float m_InAirSteerFactor = 0.5f;
	public float m_MouseSteerMultiplier = 1.0f;
	public float m_SkidSteerAngleMultiplier = 1.5f;
	public float m_LateralFrictionFactor = 0.85f;
	public float m_ResetTime = 2.0f;
	
	public bool m_UseAntiRollBars = false;
	/// <summary>
	/// Only takes effect together with m_UseAntiRollBars, which defaults to false.
	/// </summary>
	public AntiRollType m_AntiRollType = AntiRollType.OnGroundOnly;
	public float m_FrontAntiRoll = 3000.0f;
	public float m_FrontAntiRollFactor = 1.0f;
	public float m_FrontAntiRollBias = 0.5f;
	public float m_RearAntiRoll = 3000.0f;
	public float m_RearAntiRollFactor = 1.0f;
	public float m_RearAntiRollBias = 0.5f;
	
	public DriveTypes m_DriveOption = DriveTypes.RearWheel;
	public SteerTypes m_SteerOption = SteerTypes.FrontWheel;
	
	public float m_MaxChassisLean = 15.0f;
	public float m_MinChassisLean = 5.0f;
	
	public float m_MaxAccelerationChassisTilt = 3.0f;
	public float m_MaxBrakingChassisTilt = 10.0f;
	public float m_MaxChassisShake = 10.0f;

	public bool m_EnableStunts = false;
	public bool m_DrawStuntDebug = false;
	public float m_WheelieOffsetValue = 0.5f;
	public float m_StoppieOffsetValue = 1.0f;
	public float m_WheelieForceFactor = 20.0f;
	public float m_HandbrakeForceFactor = 5.0f;
		
	/// <summary>
	/// Weapon rotation limits: 90 to each side horizontally, 90 up and 10 down.
	/// </summary>
	public float m_WeaponHorizontalRotation = 90.0f;
	public float m_WeaponRotationUp = 90.0f;
	public float m_WeaponRotationDown = 10.0f;
	
	public LightOptions[] m_LightOptions;	
	public float m_LightFlashRate = 5.0f;
	
	[AssetGroup(1)]
	public GameObject m_NitroPrefab;
	/// <summary>
	/// m_NitroPrefab is tagged as asset group 1, unlike the group 0 tags on the weapon animation
	/// data.
	/// </summary>
	public float m_NitroBoostMultiplier = 2.0f;
	public float m_NitroStatModifier = 0.5f;
	public float m_NitroCooldown = 0.5f;
	
	public GameObject m_TerrainFrictionObject;
	public float m_TerrainFrictionAllowanceModifier = 1.0f;
	public float m_TerrainFrictionSpeedAllowanceModifier = 1.0f;	
	public float m_SlopeEnginePowerModifier = 1.0f;
	public float m_VerticleSlopeThreshold = 0.85f;

	/// <summary>
	/// Debug combat mode settings: a 0.75 speed factor, a 30 length and a 10 recharge.
	/// </summary>
	public bool m_DebugCombatMode = false;
	public float m_DebugCombatSpeedModifier = 0.75f;
	public float m_DebugCombatModeTime = 30.0f;
	public float m_DebugComatModeRechargeTime = 10.0f;
	
	public float m_SpeedCheckToleranceFactor = 0.05f;
	
	/// <summary>
	/// Audio range runs from 10 to 100 while driving and from 1 to 10 at idle.
	/// </summary>
	public float m_AudioMinDistance = 10;
	public float m_AudioMaxDistance = 100;
	public float m_AudioMaxPitchAdjust = 3;
	public float m_AudioIdleMinDistance = 1;
	public float m_AudioIdleMaxDistance = 10;

	/// <summary>
	/// Gives an instance built in code the same defaults that the field initializers give.
	/// </summary>
	public VehicleData()
	{
		m_SkidVFXWheelsOnly = false;
		m_DisableWheelGraphicsVertialMovement = false;
		
		m_SuspensionRangeFront = 0.1f;
		m_SuspensionRangeRear = 0.1f;
		m_SuspensionDamperFront = 50.0f;
		m_SuspensionDamperRear = 50.0f;
		m_SuspensionSpringFront = 18500;
		m_SuspensionSpringRear = 9250.0f;
		m_RollingFriction = 0.5f;
		
		m_DragMultiplier = new Vector3(2,5,1);
		m_RigidBodyMass = 2000.0f;
		m_AdditionalGravityFactor = 500.0f;
		
		m_EnginePowerFactor = 200.0f;
		m_EngineBrakePowerFactor = 200.0f;
		
		m_SpeedInMPH = true;
		m_TurnInDegress = true;
		
		m_MaximumTurn = 15.0f;
		m_MinimumTurn = 10.0f;
		
		m_InAirSteerFactor = 0.5f;
		m_MouseSteerMultiplier = 1.0f;
		m_SkidSteerAngleMultiplier = 1.5f;
		m_LateralFrictionFactor = 0.85f;
		m_ResetTime = 2.0f;
		
		m_UseAntiRollBars = false;
		m_AntiRollType = AntiRollType.OnGroundOnly;
		m_FrontAntiRoll = 3000.0f;
		m_FrontAntiRollFactor = 1.0f;
		m_FrontAntiRollBias = 0.5f;
		m_RearAntiRoll = 3000.0f;
		m_RearAntiRollFactor = 1.0f;
		m_RearAntiRollBias = 0.5f;
		
		m_DriveOption = DriveTypes.RearWheel;
		m_SteerOption = SteerTypes.FrontWheel;
		
		m_MaxChassisLean = 15.0f;
		m_MinChassisLean = 5.0f;
		
		m_MaxAccelerationChassisTilt = 3.0f;
		m_MaxBrakingChassisTilt = 10.0f;
		m_MaxChassisShake = 10.0f;
		
		m_EnableStunts = false;
		m_DrawStuntDebug = false;
		m_WheelieOffsetValue = 0.5f;
		m_StoppieOffsetValue = 1.0f;
		m_WheelieForceFactor = 20.0f;
		
		m_WeaponHorizontalRotation = 90.0f;
		m_WeaponRotationUp = 90.0f;
		m_WeaponRotationDown = 10.0f;
		
		m_LightFlashRate = 5.0f;
		
		m_NitroBoostMultiplier = 2.0f;
		m_NitroStatModifier = 2.5f;
		m_NitroCooldown = 0.5f;
		
		m_DebugCombatMode = false;
		m_DebugCombatSpeedModifier = 0.75f;
		m_DebugCombatModeTime = 30.0f;
		m_DebugComatModeRechargeTime = 10.0f;
		
		m_SpeedCheckToleranceFactor = 0.05f;
		
		m_AudioMinDistance = 10;
		m_AudioMaxDistance = 100;
		m_AudioMaxPitchAdjust = 3;
	}
}

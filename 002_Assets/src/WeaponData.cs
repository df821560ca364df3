using System;
using UnityEngine;

/// <summary>
/// Per-weapon config asset, also served through IItemData. The firing, animation, IK and targeting
/// fields below are read by weapon and robot code.
/// </summary>
public class WeaponData : AbstractConfigData, IGameItem
{
	public enum FireType
	{
		Ammo = 0,
		Overheat,
		Charge,
		AutoReload,
		Single
	}

	public enum SpecialAnimStructure
	{
		SingleAnim = 0,
		MultipleAnimsNoLoop,
		Start_LoopAndHold_End
	}

	[Serializable]
	public enum WeaponAnimsPrefix
	{
		Generic = 0,
		Melee2HWG,
		Melee2HCG,
		Ranged2H,
		RangedHeavy2H,
		RangedBazooka,
		Melee2HWGStab,
		MeleeH2HSlash,
		Ranged2HCrossbows
	}

	// Identification Data
	public WelreLia.WeaponId m_Uid;
	public WelreLia.BotModuleId m_BotModuleId;
	public TextID m_LocalisedNameTextID;
	public TextID m_LocalisedDescriptionTextID;
	public string m_Tag;
	public string m_Icon;
	public bool m_ExcludeFromDatabase;
	public ItemUnlockData m_ItemUnlockData;

	// Prefab Links
	[PrefabAssetStreamMe(ECjtOption.m_Auto)] public GameObject[] m_MeleeAttackVFXPrefab = new GameObject[3];
	[PrefabAssetStreamMe(ECjtOption.m_Auto)] public GameObject m_ProjectilePrefab;
	[PrefabAssetStreamMe(ECjtOption.m_Auto)] public GameObject m_BeamPrefab;
	[PrefabAssetStreamMe(ECjtOption.m_Auto)] public GameObject m_BeamNoTargetPrefab;
	[PrefabAssetStreamMe(ECjtOption.m_Auto)] public GameObject m_OverheatChargePrefab;
	[PrefabAssetStreamMe(ECjtOption.m_Auto)] public GameObject m_CoolingPrefab;

	[PrefabAssetStreamMe(ECjtOption.m_Auto)] public GameObject m_MuzzleFlashVFXPrefab;
	[PrefabAssetStreamMe(ECjtOption.m_Auto)] public GameObject m_BodyVFXPrefab;

	[PrefabAssetStreamMe(ECjtOption.m_Auto)] public GameObject m_FullyChargedVFXPrefab;

	public WeaponAttachmentInfo[] m_WeaponAttachInfo = new WeaponAttachmentInfo[2];
	public WeaponVisibilityInfo m_WeaponVisibilityInfo = new WeaponVisibilityInfo();

	// Firing data
	public WeaponType m_WeaponType = WeaponType.Projectile;
	public bool m_NonLoopingOverheat;
	public bool m_AlwaysFullHoming;
	public bool m_FollowTerrain;
	public bool m_SalvoFire;
	public bool m_FullChargeToFire;
	public bool m_AllowSoftLock = true;
	public bool m_AllowHardLock = true;
	public FireType m_FireType = FireType.Ammo;
	public int m_ClipSize = 1;
	public float m_FireRate = 0.25f;
	public float m_TracerFireRateFraction = 0.1f;
	public float m_ReloadTime = 1f;
	public float m_OverheatOrChargeTime = 5.0f;
	public float m_CoolTime = 2f;
	public int m_ConeMaxTracersPerShot = 1;

	public float m_SpecialAttackTime = 0.5f;
	public float m_AimHoldTime = 2f;
	public float m_ChargeHoldTime = 5f;

	// Number of projectiles it fires when the trigger is pressed (useful for things like burst rifles)
	public int m_ProjectilesToFire = 1;

	public SpecialAnimStructure m_SpecialAnimStructure;

	// Individual weapon animations
	public WeaponAnimOverride m_WeaponAnimOverrides = new WeaponAnimOverride();

	// Unused Base Animations
	public float m_DelayBetweenShots;

	// Robot base anims
	[PrefabAssetStreamMe(ECjtOption.m_Generic)]
	public AnimationData m_RobotSpawnAnim;
	[PrefabAssetStreamMe(ECjtOption.m_Generic)]
	public AnimationData m_RobotDespawnAnim;
	[PrefabAssetStreamMe(ECjtOption.m_Generic)]
	public AnimationData m_RobotAimAnim;

	// ranged weapon attacks
	[PrefabAssetStreamMe(ECjtOption.m_Generic)]
	public RangedWeaponAnimationList m_RangedWeaponAnims;

	// Melee weapon attacks
	[PrefabAssetStreamMe(ECjtOption.m_Generic)]
	public MeleeAnimationList m_MeleeAnims;
	[PrefabAssetStreamMe(ECjtOption.m_Generic)]
	public SawWeaponAnimInfo[] m_SawAnims;
	[PrefabAssetStreamMe(ECjtOption.m_Generic)]
	public AnimationData[] m_RobotAttackStartAnims;
	[PrefabAssetStreamMe(ECjtOption.m_Generic)]
	public AnimationData[] m_RobotAttackLoopAnims;
	[PrefabAssetStreamMe(ECjtOption.m_Generic)]
	public AnimationData[] m_RobotAttackEndAnims;
	[PrefabAssetStreamMe(ECjtOption.m_Generic)]
	public AnimationData[] m_RobotSpecialAttackAnims;

	// Targeting information for each weapon
	public TargetingData m_TargetingData;

	// Controls what is fired
	public ModuleData[] m_PrimaryModuleData = new ModuleData[3];
	public bool m_SpecialCanOnlyBeFiredWithATarget = true;
	public float m_SpecialRange = -1;
	public ModuleData[] m_SpecialModuleData = new ModuleData[3];

	// Camera Shake when doing the special swing
	public CameraModifierInfo m_CameraModifierInfo;

	// External Weapon Data
	[BundleName("Weapons/", true)] public string[] m_WeaponNamesForAudio;
	public bool m_SpecialAppliesToSelf;
	public float m_SpecialProjectileDelayTime;
	
	//Newer addition to allow us to prevent the double slam effect on alpha lockdown specials without breaking anything else that uses the same methods
	public bool m_SpecialDoesNotTriggerOnAttack;

	public string m_KillLogIcon;

	// Aimming angles
	[Serializable]
	public class VerticalAngleData
	{
		public float m_Offset;
		public float m_Min = -90f;
		public float m_Max = 90f;
		public float m_CameraToWeaponMultiplier = 1f;

		/// <summary>
		/// Repeats the field initialisers. Change a default in both places or they will disagree.
		/// </summary>
		public VerticalAngleData()
		{
			m_Min = -90f;
			m_Max = 90f;
			m_Offset = 0f;
			m_CameraToWeaponMultiplier = 1f;
		}
	}
	public VerticalAngleData m_VerticalAngleData;

	// Projectile stuff
	public float m_ProjectileFlightChargeTime;
	public float m_ProjectileFlightStartPercentage;

	// building
	public AbilityCategory m_AbilityCategory;

	//IK
	public enum IKType
	{
		Ignore = 0,
		SingleArm,
		DualArm,
		Rifle,
		HeavyTwoHanded,
		ShoulderMounted,
		Bazooka // used to share generation of tables with HeavyTwoHanded as they will need the same config.
	}

	public enum EquipPosition { LeftArm = 0, RightArm = 1 }	// the index into the two-arm arrays (m_ArmIKInfo, m_WeaponAttachInfo, ...)

	public WeaponAnimsPrefix m_WeaponAnimsPrefix;
	public IKType m_IKType;
	public IKInfo[] m_ArmIKInfo;  // used for left and right arms. If IKType is single arm then we use index 1

	// Set up the default values as C# doesn't seem to do this for us
	public WeaponData()
	{
		// These repeat the field initialisers above, so keep both in step when changing a default.
		m_ChargeHoldTime = 5.0f;
		m_FireType = FireType.Ammo;
		m_ClipSize = 1;
		m_FireRate = 0.25f;
		m_TracerFireRateFraction = 0.1f;
		m_ReloadTime = 1f;
		m_OverheatOrChargeTime = 5.0f;
		m_CoolTime = 2f;
		m_ConeMaxTracersPerShot = 1;

		m_AllowHardLock = true;
		m_AllowSoftLock = true;
		// Nested config objects are allocated here, so they are never null after construction.
		m_VerticalAngleData = new VerticalAngleData();
		m_CameraModifierInfo = new CameraModifierInfo();
		m_ProjectileFlightChargeTime = 0;
		m_ProjectileFlightStartPercentage = 0;
		m_TargetingData = new TargetingData();
		// Always two entries, indexed 0 and 1, whatever m_IKType is.
		m_ArmIKInfo = new IKInfo[2];
		m_ArmIKInfo[0] = new IKInfo();
		m_ArmIKInfo[1] = new IKInfo();
	}

	/// <summary>
	/// Rifle, HeavyTwoHanded and Bazooka tie the left hand to the weapon instead of using its own
	/// IK target.
	/// </summary>
	public bool LeftHandAttachesToWeapon()
	{
		return m_IKType == IKType.HeavyTwoHanded || m_IKType == IKType.Rifle || m_IKType == IKType.Bazooka;
	}

	public bool UsesLeftHandIKInfo()
	{
		// DualArm is the only type that uses both arms' IK info. ShoulderMounted uses only the
		// left one.
		return m_IKType == IKType.ShoulderMounted || m_IKType == IKType.DualArm;
	}

	public bool UsesRightHandIKInfo()
	{
		// Every type except Ignore and ShoulderMounted uses the right arm, including SingleArm.
		return m_IKType != IKType.Ignore && m_IKType != IKType.ShoulderMounted;
	}

	void Awake()
	{
		// Each slot is passed by ref so InstantiateAsChild can replace the array entry in place. A
		// null array is skipped.
		if (m_PrimaryModuleData != null)
			for (int i = 0; i < m_PrimaryModuleData.Length; ++i)
				InternalConfigUtils.InstantiateAsChild(this, ref m_PrimaryModuleData[i]);

		if (m_SpecialModuleData != null)
			for (int i = 0; i < m_SpecialModuleData.Length; ++i)
				InternalConfigUtils.InstantiateAsChild(this, ref m_SpecialModuleData[i]);
	}

	public float TEMPValidateCriticalChance(float criticalChance)
	{
		// Values above the combined cap become 0 rather than being clamped. For example, a bonus
		// of 0.1 plus a soft max of 0.2 gives a cap of 0.3. Then 0.3 passes unchanged, but 0.35
		// returns 0.
		float hardLockCriticalChance = m_TargetingData.m_HardLockCriticalChanceBonus + m_TargetingData.m_MaxSoftCriticalChance;
		if (criticalChance > hardLockCriticalChance)
		{
			return 0f;
		}
		return criticalChance;
	}

	// Check to see whether we are allowed to soft or hard lock with this weapon.
	public bool AllowSoftLock()
	{
		return m_AllowSoftLock;
	}
	public bool AllowHardLock()
	{
		return m_AllowHardLock;
	}

	// Parse the weapon type to determine whether we need melee attacks or said projectile stuff
	public bool IsDualWieldMeleeWeapon()
	{
		return m_WeaponType == WeaponType.DualWieldMelee;
	}
	/// <summary>
	/// DualWieldMelee counts as melee as well, so both checks are true for it.
	/// </summary>
	public bool IsMeleeWeapon()
	{
		return
			m_WeaponType == WeaponType.Melee
			|| m_WeaponType == WeaponType.Saw
			|| m_WeaponType == WeaponType.DualWieldMelee;
	}

	/// <summary>
	/// SniperRifle counts as a projectile weapon, so it is also ranged.
	/// </summary>
	public bool IsProjectileWeapon()
	{
		return
			m_WeaponType == WeaponType.Projectile
			|| m_WeaponType == WeaponType.SniperRifle;
	}

	public bool IsBeamWeapon()
	{
		return m_WeaponType == WeaponType.Beam;
	}

	public bool IsSniperRifle()
	{
		return m_WeaponType == WeaponType.SniperRifle;
	}
	
	public bool DoesReload()
	{
		// Sniper rifles always reload. Ammo weapons reload only when the clip holds more than one
		// shot, so a clip size of 1 never reloads. Overheat and Charge weapons never reload.
		return IsSniperRifle() || (m_FireType == FireType.Ammo && m_ClipSize > 1);
	}

	public bool RequiresIK()
	{
		return m_IKType != IKType.Ignore;
	}

	public bool IsWeaponShoulderMounted()
	{
		return m_IKType == IKType.ShoulderMounted;
	}

	public bool IsRangedWeapon()
	{
		return IsProjectileWeapon() || IsBeamWeapon();
	}

	public float[] m_ThreatPointsICR = new float[2] { 5f, 10f };

	/* IItemData implementation. */
	
	public WelreLia.WeaponId GetWeaponId() { return m_Uid; }
	public WelreLia.BotModuleId GetBotModuleId() { return m_BotModuleId; }
	/// <summary>
	/// The item UID comes from m_BotModuleId, not m_Uid.
	/// </summary>
	public int GetItemUID() { return (int)m_BotModuleId; }
	public TextID GetLocalisedNameTextID() { return m_LocalisedNameTextID; }
	public TextID GetLocalisedDescriptionTextID() { return m_LocalisedDescriptionTextID; }
	public string GetIconName() { return m_Icon; }
	/// <summary>
	/// Returns a new one-element array on every call, with its entry left at default.
	/// </summary>
	public RecipeItem[] GetRecipe() { return new RecipeItem[1]; }
	public bool GetExcludeFromDatabase() { return m_ExcludeFromDatabase; }
	public ItemUnlockData GetItemUnlockData() { return m_ItemUnlockData; }
	public AbilityCategory GetAbilityCategory() { return m_AbilityCategory; }
}

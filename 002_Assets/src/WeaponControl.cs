/*
 * Manages the weapons a player robot holds: it instantiates and parents weapon prefabs, sets up
 * arm IK and LODs, and plays, tracks and stops the visual effects tied to firing. Start caches
 * component references and the attach joints for each slot, and HandleWeaponChange (reached here
 * only through ForceRemoveWeapon) then swaps the current weapon for the one at
 * m_RequestedWeaponIndex. Slots 0 to 2 are hand weapons built from prefabs in up to two halves,
 * indexed 0 and 1 throughout, while slot 3 is the vehicle weapon, whose objects come from the
 * ground vehicle interface. The prefab getters resolve each effect through a module override, then
 * the current module's primary or special data, then the weapon defaults. The VFX helpers keep
 * spawned effects in per-half arrays and lists so they can be stopped together.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using LimbIK = IKLimbSolver;

public class WeaponControl : MonoBehaviour
{
	const float IDLE_ANIM_SYNC_CATCHUP_SPEED = 0.1f;
	protected const int WEAPONINDEX_NONE = -1;			// m_CurrentWeaponIndex with no weapon out
	protected const int WEAPONINDEX_VEHICLEWEAPON = 3;	// the vehicle weapon's slot

	//component references
	protected GroundVehicleInterface	m_GroundVehicleInterface;
	/// <summary>
	/// Fetched with GetComponent in Start; its robot object, animation controller, physics vehicle
	/// object and arm IK are used by the weapon change and VFX code, so Start must run before those
	/// are called.
	/// </summary>
	protected PlayerControl			m_PlayerControl;
	protected PlayerInterface		m_PlayerInterface;
	protected MaterialManager		m_MaterialManager;
	
	protected ModuleController		m_ModuleController;
	
	protected AnimationController 	m_RobotAnimationController;
	
	//local refs
	protected GameObject 			m_PlayerObject;
	
	//Weapon Data
	public WeaponData				m_PreviousWeaponData;
	/// <summary>
	/// Null while no weapon is out; each of the Is... queries below returns false in that case
	/// instead of dereferencing it.
	/// </summary>
	public WeaponData				m_CurrentWeaponData;
	
	//Weapon Objects
	protected WeaponObject[]		m_Weapons = new WeaponObject[2];
	
	/// <summary>
	/// One entry per weapon slot, built in SetupWeaponAttachInfo; index 3 is the vehicle weapon,
	/// whose joints are searched on the physics vehicle object instead of the robot.
	/// </summary>
	protected CachedWeaponAttachInfo[]	m_CachedWeaponAttachInfo = new CachedWeaponAttachInfo[4];
	
	/// <summary>
	/// Per-arm IK settings; HandleWeaponChange copies the new weapon's arm IK values into these two
	/// instances instead of replacing them.
	/// </summary>
	public IKInfo[]					m_IKInfo = new IKInfo[2];
	
	/// <summary>
	/// IsIKActive reports IK as active only while this is above zero.
	/// </summary>
	public float m_AimBlendMultiplier;
	

	//misc
	public bool m_PlayAnimsOnWeaponChange = true;
	/// <summary>
	/// Module to switch to on the next weapon change; -1 means none and is what ForceRemoveWeapon
	/// sets.
	/// </summary>
	public int m_RequestedModuleIndex = -1;
	/// <summary>
	/// Copied from m_RequestedModuleIndex during HandleWeaponChange and used to index the weapon's
	/// primary and special module data arrays in the prefab getters.
	/// </summary>
	public int m_CurrentModuleIndex;
	
	/// <summary>
	/// True when both halves of a hand weapon were instantiated, or when the vehicle reports more
	/// than one weapon; when false, the attach helpers redirect requests for half 0 to half 1.
	/// </summary>
	protected bool m_DualWeapons;
	
	protected UnityEngine.GameObject m_LastTarget;
	
	protected string m_CurrentFirePrimaryLoopSound;
	
	protected bool m_DebugProjectiles;
	
	/// <summary>
	/// Names of the WeaponData.WeaponAnimsPrefix values, filled in Start and indexed by the enum's
	/// integer value.
	/// </summary>
	protected string 	[]	m_WeaponAnimPrefixes;
	/// <summary>
	/// Names of the WeaponAnimOverride.AnimList values, indexed by the enum's integer value so an
	/// override turns straight into an animation name; this lines up only while the values run 0,
	/// 1, 2 and so on.
	/// </summary>
	protected string	[]	m_WeaponAnimOverrideNames;
	
	/// <summary>
	/// When set, every prefab getter except ProjectilePrefab returns null, and MuzzleFlash,
	/// BodyVFX, DoImpactVFX and the additional-VFX helpers return early.
	/// </summary>
	protected bool m_DisableWeaponVFX;
	/// <summary>
	/// Only stored here; it is set by the projectile_vfx debug command.
	/// </summary>
	protected bool m_DisableProjectileVFX;
	
	/// <summary>
	/// DefaultTargetAimDirection measures from this object toward this point.
	/// </summary>
	protected Vector3		m_DefaultTargetPosition = Vector3.zero;
	protected Vector3		m_HeadLookPosition = Vector3.zero;
	protected Blender		m_HeadLookBlend = new Blender( false, false );
	
	//wep vfx
	protected VisualEffect		[]	m_VfxBeam				= new VisualEffect		[2];
	protected VisualEffect		[]	m_VfxOverheatCharge		= new VisualEffect		[2];
	protected VisualEffect		[]	m_VfxCooling			= new VisualEffect		[2];
	protected VisualEffect		[]	m_VfxMuzzleFlash		= new VisualEffect		[2];
	protected VisualEffect		[]	m_VfxMelee				= new VisualEffect		[2];
	protected VisualEffect		[]	m_VfxBody				= new VisualEffect		[2];
	protected VisualEffect		[]	m_VfxFullyCharged		= new VisualEffect		[2];
	
	/// <summary>
	/// Extra effects spawned from module VFX additions, one list per weapon half; Start allocates
	/// the lists, and StopVFXList empties them after stopping their contents.
	/// </summary>
	protected List<VisualEffect> []	m_VfxBeamAdditional				= new List<VisualEffect>[2];
	protected List<VisualEffect> []	m_VfxOverheatChargeAdditional	= new List<VisualEffect>[2];
	protected List<VisualEffect> []	m_VfxCoolingAdditional			= new List<VisualEffect>[2];
	protected List<VisualEffect> []	m_VfxMuzzleFlashAdditional		= new List<VisualEffect>[2];
	protected List<VisualEffect> []	m_VfxMeleeAdditional			= new List<VisualEffect>[2];
	protected List<VisualEffect> []	m_VfxBodyAdditional				= new List<VisualEffect>[2];
	protected List<VisualEffect> []	m_VfxFullyChargedAdditional 	= new List<VisualEffect>[2];
	
	protected int[]				m_TracerFrameCount	= new int[2];
	protected Vector3[]			m_TracerDirections	= new Vector3[2];
	
	protected int[]				m_MuzzleFrameCount = new int[2];
	
	/// <summary>
	/// Reused builders: the first holds the current weapon's prefix plus an underscore, and the
	/// second is cleared and rebuilt on each GetWeaponSpecificAnimName call instead of a new
	/// builder being allocated.
	/// </summary>
	protected StringBuilder m_CurrentWeaponAnimPrefix = new StringBuilder(256);
	protected StringBuilder m_WeaponAnimString = new StringBuilder(256);

	/// <summary>
	/// True only while HandleWeaponChange is running.
	/// </summary>
	protected bool	 m_DoingWeaponChange;

	//accessors
	public int m_PreviousWeaponIndex { get; set; }
	/// <summary>
	/// Slot of the weapon currently out: 0 to 2 for hand weapons, 3 for the vehicle weapon, -1 for
	/// none; HandleWeaponChange sets it from m_RequestedWeaponIndex.
	/// </summary>
	public int m_CurrentWeaponIndex { get; set; }
	public int m_RequestedWeaponIndex { get; set; }
	
	/// <summary>
	/// The integer value is added to MeleeAttackVFXPrefab_Light to pick the override type and is
	/// also used as the index into the melee prefab arrays, so the order Light, Medium, Heavy,
	/// Special matters.
	/// </summary>
	public enum MeleeAttackType
	{
		Light,
		Medium,
		Heavy,
		Special
	}
	
	/// <summary>
	/// No bounds check: weaponIndex must be 0 to 3, and the entries exist only after Start has run
	/// SetupWeaponAttachInfo.
	/// </summary>
	public CachedWeaponAttachInfo GetCachedWeaponAttachInfo(int weaponIndex)
	{
		return m_CachedWeaponAttachInfo[weaponIndex];
	}
	
	public bool IsDualWieldMeleeWeapon()
	{
		return m_CurrentWeaponData != null && m_CurrentWeaponData.IsDualWieldMeleeWeapon();
	}
	
	public bool IsMeleeWeapon()
	{
		return m_CurrentWeaponData != null && m_CurrentWeaponData.IsMeleeWeapon();
	}
	
	public bool IsSniperRifle()
	{
		return m_CurrentWeaponData != null && m_CurrentWeaponData.IsSniperRifle();
	}
	
	public bool IsWeaponShoulderMounted()
	{
		return m_CurrentWeaponData != null && m_CurrentWeaponData.IsWeaponShoulderMounted();
	}
	
	public bool IsVehicleWeapon()
	{
		// Unlike the other queries, this ignores the weapon data's own flags and checks only the
		// slot number.
		return m_CurrentWeaponData != null && m_CurrentWeaponIndex == WEAPONINDEX_VEHICLEWEAPON;
	}
	
	public bool IsIKActive()
	{
		return m_CurrentWeaponData != null && m_CurrentWeaponData.RequiresIK() && m_AimBlendMultiplier > 0;
	}

	public int m_PreviousModuleIndex { get; set; }
	
	public WeaponData.WeaponAnimsPrefix GetCurrentWeaponAnimPrefixIndex()
	{
		if( m_CurrentWeaponData == null )
		{
			return WeaponData.WeaponAnimsPrefix.Generic;
		}

		return m_CurrentWeaponData.m_WeaponAnimsPrefix;
	}
	
	protected void SetCurrentWeaponAnimPrefix()
	{
		// Setting Length to zero reuses the builder's buffer. m_WeaponAnimPrefixes must already be
		// filled, which is why Start fills it before its first call here.
		m_CurrentWeaponAnimPrefix.Length = 0;

		if( m_CurrentWeaponData == null )
		{
			// With no weapon, the first enum name is used.
			m_CurrentWeaponAnimPrefix.Append( m_WeaponAnimPrefixes[0]);
		}
		else
		{
			m_CurrentWeaponAnimPrefix.Append(m_WeaponAnimPrefixes[(int)m_CurrentWeaponData.m_WeaponAnimsPrefix]);
		}

		// The trailing underscore separates the prefix from the animation name; for example, a
		// Generic weapon asked for Idle yields Generic_Idle.
		m_CurrentWeaponAnimPrefix.Append( "_" );
	}
	
	public string GetWeaponSpecificAnimName(string animName)
	{
		// Overrides apply only to Idle, RunForwards and RunBackwards; any other name, or an
		// override that is None or past the end of the name table, falls through to the prefixed
		// name.
		if( m_CurrentWeaponData != null && m_WeaponAnimOverrideNames != null && m_WeaponAnimOverrideNames.Length > 0 )
		{
			WeaponAnimOverride.AnimList overridenAnim = WeaponAnimOverride.AnimList.None;

			switch( animName )
			{
			case "Idle":
				overridenAnim = m_CurrentWeaponData.m_WeaponAnimOverrides.m_Idle;
				break;

			case "RunForwards":
				overridenAnim = m_CurrentWeaponData.m_WeaponAnimOverrides.m_RunForwards;
				break;

			case "RunBackwards":
				overridenAnim = m_CurrentWeaponData.m_WeaponAnimOverrides.m_RunBackwards;
				break;

			default:
				break;
			}

			if( overridenAnim != WeaponAnimOverride.AnimList.None && (int)overridenAnim < m_WeaponAnimOverrideNames.Length )
			{
				// The override's enum name is returned as it is, with no weapon prefix.
				return m_WeaponAnimOverrideNames[(int)overridenAnim];
			}
		}

		// The result is built in a shared builder, so each call's string is taken with ToString
		// before any later call clears it.
		m_WeaponAnimString.Length = 0;
		m_WeaponAnimString.Append(m_CurrentWeaponAnimPrefix.ToString());
		m_WeaponAnimString.Append(animName);

		return m_WeaponAnimString.ToString();
	}
	
	void Awake()
	{
		// Created in Awake so both entries exist before any Start runs and before
		// HandleWeaponChange copies into them.
		m_IKInfo[0] = new IKInfo();
		m_IKInfo[1] = new IKInfo();
	}
	
	protected virtual void Start()
	{
		// The enum name tables must be filled before SetCurrentWeaponAnimPrefix and
		// GetWeaponSpecificAnimName can run.
		m_WeaponAnimPrefixes		= System.Enum.GetNames(typeof(WeaponData.WeaponAnimsPrefix));
		m_WeaponAnimOverrideNames	= System.Enum.GetNames(typeof(WeaponAnimOverride.AnimList));
		
		// Created here rather than fetched; every vehicle-weapon query in this class goes through
		// this instance.
		m_GroundVehicleInterface = new GroundVehicleInterface();

		m_PlayerControl			= GetComponent<PlayerControl>();
		m_PlayerInterface		= GetComponent<PlayerInterface>();
		// Needs m_PlayerControl, so it must stay after that GetComponent.
		m_RobotAnimationController = m_PlayerControl.GetRobotAnimationController();
		
		m_MaterialManager		= GetComponent<MaterialManager>();
		
		// A missing MaterialManager is only logged; each later use of it is guarded by a null
		// check.
		if( m_MaterialManager == null )
		{
			Logging.Logger.Error( GameLog.PLAYER, "WeaponControl Start: failed to get MaterialManager" );
		}
		
		m_ModuleController		= GetComponent<ModuleController>();
		
		if( m_ModuleController == null )
		{
			Logging.Logger.Error( GameLog.PLAYER, "WeaponControl Start: failed to get ModuleController" );
		}
		
		m_CurrentWeaponData		= null;

		// Starting with no weapon means the first HandleWeaponChange has nothing to remove.
		m_RequestedWeaponIndex	= m_CurrentWeaponIndex = WEAPONINDEX_NONE;
		
		SetCurrentWeaponAnimPrefix();
		
		m_PlayerObject = m_PlayerControl.GetRobotObject();

		m_Weapons[0]				= new WeaponObject();
		m_Weapons[1]				= new WeaponObject();

		for( int wep = 0;wep < 2;wep++ )
		{
			m_VfxBeam[wep]				= null;
			m_VfxOverheatCharge[wep]	= null;
			m_VfxCooling[wep]			= null;
			m_VfxMuzzleFlash[wep]		= null;
			m_VfxMelee[wep]				= null;
			m_VfxFullyCharged[wep]		= null;
		}

		m_DualWeapons				= false;
		
		// Runs after the references above are set, since it reads bot and prefab data through
		// m_PlayerInterface and the mesh objects through m_PlayerControl.
		SetupWeaponAttachInfo();
		
		m_VfxBeamAdditional[0]				= new List<VisualEffect>();
		m_VfxBeamAdditional[1]				= new List<VisualEffect>();
		m_VfxOverheatChargeAdditional[0]	= new List<VisualEffect>();
		m_VfxOverheatChargeAdditional[1]	= new List<VisualEffect>();
		m_VfxCoolingAdditional[0]			= new List<VisualEffect>();
		m_VfxCoolingAdditional[1]			= new List<VisualEffect>();
		m_VfxMuzzleFlashAdditional[0]		= new List<VisualEffect>();
		m_VfxMuzzleFlashAdditional[1]		= new List<VisualEffect>();
		m_VfxMeleeAdditional[0]				= new List<VisualEffect>();
		m_VfxMeleeAdditional[1]				= new List<VisualEffect>();
		m_VfxBodyAdditional[0]				= new List<VisualEffect>();
		m_VfxBodyAdditional[1]				= new List<VisualEffect>();
		m_VfxFullyChargedAdditional[0]		= new List<VisualEffect>();
		m_VfxFullyChargedAdditional[1]		= new List<VisualEffect>();
	}
	
	protected virtual void Update()
	{
	}
	
	void SetupWeaponAttachInfo()
	{
		// Four slots: 0 to 2 search the robot mesh and 3 searches the physics vehicle object.
		for( int i = 0;i < 4;i++ )
		{
			m_CachedWeaponAttachInfo[i] = new CachedWeaponAttachInfo();
			
			GameObject meshObject = (i < WEAPONINDEX_VEHICLEWEAPON) ? m_PlayerControl.GetRobotObject() : m_PlayerControl.GetPhysicsVehicleObject();
			WeaponData wpData = m_PlayerInterface.GetBotData().m_WeaponData[i];
			// Slots without weapon data keep their freshly constructed entry with nothing looked
			// up.
			if( wpData )
			{
				// Each weapon can have two prefab halves; a half with no prefab is skipped and its
				// joint stays unresolved, so HandleWeaponChange will not instantiate that half.
				for( int j = 0;j < 2;j++ )
				{
					GameObject wpFab = m_PlayerInterface.GetWeaponPrefabData().m_WeaponPrefabs[i][j];
					if( wpFab != null )
					{
						// The attach point enum from the weapon data is mapped to a joint name and
						// an optional associated mesh name.
						AttachJointInfo ajInfo = WeaponAttachmentInfo.GetAttachJointInfo(wpData.m_WeaponAttachInfo[j].m_AttachJoint);
						if( !ajInfo.m_Joint.IsNullOrWhiteSpace() )
						{
							m_CachedWeaponAttachInfo[i].m_AttachJoints[j] = GameObjectExtensions.FindChildTransformByName( meshObject, ajInfo.m_Joint, true );
							// A missing joint is logged together with the slot and the bot id, and
							// the null is kept in the cache.
							if( m_CachedWeaponAttachInfo[i].m_AttachJoints[j] == null )
							{
								if( i == WEAPONINDEX_VEHICLEWEAPON )
								{
									Logging.Logger.Error( GameLog.PLAYER, "WeaponControl SetupWeaponAttachInfo - vehicle weapon. Failed to find joint: " + ajInfo.m_Joint + " AttachJoint: " + wpData.m_WeaponAttachInfo[j].m_AttachJoint );
								}
								else
								{
									Logging.Logger.Error( GameLog.PLAYER, "WeaponControl SetupWeaponAttachInfo - weapon: " + i + " Failed to find joint: " + ajInfo.m_Joint + " AttachJoint: " + wpData.m_WeaponAttachInfo[j].m_AttachJoint );
								}
									
								if( m_PlayerInterface && m_PlayerInterface.GetBotData() )
								{
									Logging.Logger.Error( GameLog.PLAYER, "WeaponControl SetupWeaponAttachInfo - BotID: " + m_PlayerInterface.GetBotData().m_uid );
								}
								else
								{
									Logging.Logger.Error( GameLog.PLAYER, "WeaponControl SetupWeaponAttachInfo - unable to get player interface" );
								}
							}
						}
						
						// The associated mesh is hidden while this weapon is out and shown again
						// when it is removed.
						if( !ajInfo.m_AssociatedMesh.IsNullOrWhiteSpace() )
						{
							m_CachedWeaponAttachInfo[i].m_AssociatedMeshes[j] = GameObjectExtensions.FindChildGameObjectByName( meshObject, ajInfo.m_AssociatedMesh, true );
						}
						
						// Visibility meshes come from the weapon-wide name list, so every half
						// that has a prefab gets the same matches added to its own list.
						for( int k = 0;k < wpData.m_WeaponVisibilityInfo.m_Meshes.Length;k++ )
						{
							GameObject meshVis = GameObjectExtensions.FindChildGameObjectByName( meshObject, wpData.m_WeaponVisibilityInfo.m_Meshes[k], true );
							if( meshVis != null )
							{
								m_CachedWeaponAttachInfo[i].m_VisibilityMeshes[j].Add( meshVis );
							}
						}
					}
				}
			}
		}
	}
	
	//----------------
	//Remove Weapons
	
	void RemoveCurrentWeapon(int a_WeaponNo)
	{
		// Nothing is out, so there is nothing to remove; this also avoids indexing the attach info
		// with -1.
		if( m_CurrentWeaponIndex == WEAPONINDEX_NONE )
			return;
		
		// Reads m_CurrentWeaponIndex, so callers must run this before the current index is
		// replaced, as HandleWeaponChange does.
		if( m_Weapons[a_WeaponNo].m_GameObject != null )
		{
			// Objects without an anim handler are destroyed at once. With a handler,
			// DespawnImmediate is used when another weapon is being switched in, and Despawn when
			// the weapon is simply put away.
			if( m_Weapons[a_WeaponNo].m_AnimHandler == null )
			{
				GameObject.DestroyImmediate(m_Weapons[a_WeaponNo].m_GameObject);
			}
			else if( m_RequestedWeaponIndex != WEAPONINDEX_NONE )
			{
				m_Weapons[a_WeaponNo].m_AnimHandler.DespawnImmediate();
			}
			else
			{
				m_Weapons[a_WeaponNo].m_AnimHandler.Despawn();
			}
			
			// References are cleared in every branch, so later calls see the half as empty.
			m_Weapons[a_WeaponNo].m_GameObject = null;
			m_Weapons[a_WeaponNo].m_AnimHandler = null;
			m_Weapons[a_WeaponNo].m_TargetA = m_Weapons[a_WeaponNo].m_TargetB = null;
		}
		
		// Shows again the associated mesh that was hidden when this weapon was equipped.
		if( m_CachedWeaponAttachInfo[m_CurrentWeaponIndex].m_AssociatedMeshes[a_WeaponNo] ) 
		{
			GameObjectExtensions.SetRenderState(m_CachedWeaponAttachInfo[m_CurrentWeaponIndex].m_AssociatedMeshes[a_WeaponNo],true);
		}
	}

	public void ForceRemoveWeapon()
	{
		// Does nothing unless a weapon is currently requested.
		if( m_RequestedWeaponIndex != WEAPONINDEX_NONE )
		{
			m_RequestedWeaponIndex = WEAPONINDEX_NONE;
			m_RequestedModuleIndex = -1;
			
			HandleWeaponChange(false);
		}
	}
	
	public virtual bool OverheatFiring()
	{
		return false;
	}
	
	//------------------
	//New Full Weapons	
	
	protected virtual void HandleWeaponChange( bool playAnims = true )
	{
		// Snapshot of the outgoing weapon, taken before anything is torn down.
		m_PreviousWeaponData		= m_CurrentWeaponData;
		m_PreviousWeaponIndex		= m_CurrentWeaponIndex;
		m_PreviousModuleIndex		= m_CurrentModuleIndex;
		
		// Stays null when the request is -1, so the loop below then only removes weapons.
		WeaponData wpNewData		= null;
		if( m_RequestedWeaponIndex != WEAPONINDEX_NONE )
		{
			wpNewData = m_PlayerInterface.GetBotData().m_WeaponData[m_RequestedWeaponIndex];
		}
		
		// The module index switches together with the weapon.
		m_CurrentModuleIndex = m_RequestedModuleIndex;

		if(m_MaterialManager)
		{
			// Weapon materials are dropped here; the new weapon's renderers are added back to the
			// cache further down, followed by Refresh.
			m_MaterialManager.ClearWeaponMaterials();
		}
		
		// Beam, charge, cooling, muzzle, melee and full-charge effects and their additional lists
		// are stopped before the weapon objects they hang from are removed.
		StopVFX(ref m_VfxBeam);
		StopVFX(ref m_VfxOverheatCharge);
		StopVFX(ref m_VfxCooling);
		StopVFX(ref m_VfxMuzzleFlash);
		StopVFX(ref m_VfxMelee);
		StopVFX(ref m_VfxFullyCharged);
		StopVFXList(ref m_VfxBeamAdditional);
		StopVFXList(ref m_VfxOverheatChargeAdditional);
		StopVFXList(ref m_VfxCoolingAdditional);
		StopVFXList(ref m_VfxMuzzleFlashAdditional);
		StopVFXList(ref m_VfxMeleeAdditional);
		StopVFXList(ref m_VfxFullyChargedAdditional);

		m_DoingWeaponChange = true;
		for( int i = 0;i < 2;i++ )
		{
			// Each half is removed before its replacement is created, while the old current index
			// is still in place.
			RemoveCurrentWeapon(i);
			
			m_Weapons[i].m_Visible = true;
			
			// The vehicle weapon is not instantiated here; its objects are reached through
			// m_GroundVehicleInterface.
			if( wpNewData != null && m_RequestedWeaponIndex != WEAPONINDEX_VEHICLEWEAPON )
			{
				GameObject fabInstance = m_PlayerInterface.GetWeaponPrefabData().m_WeaponPrefabs[m_RequestedWeaponIndex][i];
				
				// Hides the body mesh associated with this attach point while the weapon is out.
				if(m_CachedWeaponAttachInfo[m_RequestedWeaponIndex].m_AssociatedMeshes[i])
				{
					GameObjectExtensions.SetRenderState(m_CachedWeaponAttachInfo[m_RequestedWeaponIndex].m_AssociatedMeshes[i],false);
				}
				// A half is created only when its attach joint was found in SetupWeaponAttachInfo
				// and a prefab exists; otherwise its GameObject stays null.
				if( m_CachedWeaponAttachInfo[m_RequestedWeaponIndex].m_AttachJoints[i] != null && fabInstance != null )
				{
					m_Weapons[i].m_GameObject = GameObject.Instantiate (fabInstance) as GameObject;
					if( m_Weapons[i].m_GameObject )
					{
						DisableRenderOnCameraIntersect.AddToEachCurrentRendererInChildren(m_Weapons[i].m_GameObject);

						// Without the robot object, the instance is left unparented, with no anim
						// handler, targets or material caching.
						if( !m_PlayerObject )
						{
							Logging.Logger.Warning( GameLog.PLAYER, "no m_PlayerObject" );
						}
						else
						{
							//guns should always be located inside the player
							m_Weapons[i].m_GameObject.transform.parent = m_CachedWeaponAttachInfo[m_RequestedWeaponIndex].m_AttachJoints[i];
							
							//set transform
							m_Weapons[i].m_GameObject.transform.localPosition		= Vector3.zero;
							// The weapon sits exactly on its joint.
							m_Weapons[i].m_GameObject.transform.localRotation		= Quaternion.identity;
							
							// Keeps only the sign of each axis of the prefab's scale, then applies
							// the configured scale, so mirrored prefabs stay mirrored. For
							// example, a prefab scale of (-2, 3, 1) with m_XYZScale (1.5, 1.5,
							// 1.5) becomes (-1.5, 1.5, 1.5).
							Vector3 newScale = m_Weapons[i].m_GameObject.transform.localScale;
							newScale.x /= Mathf.Abs(newScale.x);
							newScale.y /= Mathf.Abs(newScale.y);
							newScale.z /= Mathf.Abs(newScale.z);
							newScale.Scale(wpNewData.m_WeaponAttachInfo[i].m_XYZScale);
							m_Weapons[i].m_GameObject.transform.localScale = newScale;
							
							//find anim handler
							m_Weapons[i].m_AnimHandler = (WeaponAnimHandler)m_Weapons[i].m_GameObject.GetComponent(typeof(WeaponAnimHandler));
							// A handler is added when the prefab has none, so every half set up
							// here can later be despawned through it.
							if( m_Weapons[i].m_AnimHandler == null )
							{
								m_Weapons[i].m_AnimHandler = (WeaponAnimHandler)m_Weapons[i].m_GameObject.AddComponent(typeof(WeaponAnimHandler));
							}
							
							m_Weapons[i].m_AnimHandler.Init( wpNewData, i, m_CachedWeaponAttachInfo[m_RequestedWeaponIndex] );
							
												
							//init weapon targets
							m_Weapons[i].m_TargetA = GameObjectExtensions.FindChildTransformByName(m_Weapons[i].m_GameObject, "Loc_TargetingA", true);
							// The vector from TargetA to TargetB gives the direction used by
							// GetWeaponDirection and GetWeaponXAxis, and TargetB also anchors
							// firing effects.
							m_Weapons[i].m_TargetB = GameObjectExtensions.FindChildTransformByName(m_Weapons[i].m_GameObject, "Loc_TargetingB", true);
							// The origin is the parent of the child tagged RobotWeapon; the
							// shoulder-mounted pack and unpack methods rotate it, and the left
							// hand IK attach point is parented under it.
							m_Weapons[i].m_Origin = GameObjectExtensions.FindChildTransformByTag(m_Weapons[i].m_GameObject, "RobotWeapon", true).parent;
							
							if( m_MaterialManager )
							{
								m_MaterialManager.AddMaterialsToCache(m_Weapons[i].m_GameObject.transform,MaterialManager.Type.Weapon);
							}
							
							// Includes inactive renderers.
							m_Weapons[i].m_RendererList = m_Weapons[i].m_GameObject.GetComponentsInChildren<Renderer>(true);
							
							
							//add weapon visual data
							WeaponVisualData wvdTemp		= (WeaponVisualData)m_Weapons[i].m_GameObject.AddComponent(typeof(WeaponVisualData));
							wvdTemp.m_MaterialManager = m_MaterialManager;
							
							// Puts the weapon on this player's layer.
							m_Weapons[i].SetLayer( gameObject.layer );
						}
					}
				}
			}
		}

		if( wpNewData != null && m_RequestedWeaponIndex != WEAPONINDEX_VEHICLEWEAPON )
		{
			// The arm IK values are copied for every hand weapon, including those whose limb
			// targets are left alone below.
			m_IKInfo[0].Copy(wpNewData.m_ArmIKInfo[0]);
			m_IKInfo[1].Copy(wpNewData.m_ArmIKInfo[1]);
	
			// Shoulder mounted weapons attach to the hips, and not to the hands	 
			if( wpNewData.m_IKType != WeaponData.IKType.ShoulderMounted
			 && wpNewData.m_IKType != WeaponData.IKType.Ignore
			  )
			{
				// For IK types other than shoulder-mounted and Ignore, the left hand either grips
				// a point on half 1 or returns to its own hand target.
				if( wpNewData.LeftHandAttachesToWeapon() )
				{
					// A new attach object is created on each change and parented under half 1's
					// origin or, failing that, its root, so it lives inside that weapon's
					// hierarchy.
					GameObject weaponIKAttach = new GameObject("Left Hand IK Attach Point");
					
					weaponIKAttach.transform.parent = m_Weapons[1].m_Origin != null ? m_Weapons[1].m_Origin : m_Weapons[1].m_GameObject.transform;
					
					m_PlayerControl.LeftArmIK().IKLimb().SetHandTarget(weaponIKAttach.transform);
					m_PlayerControl.LeftArmIK().IKLimb().SetHandTargetPosition(m_IKInfo[0].m_WeaponAttachPoint);
					m_PlayerControl.LeftArmIK().IKLimb().ResetHand();
					m_PlayerControl.LeftArmIK().IKLimb().SetHandRotationPolicy(LimbIK.HandRotations.UseTargetRotation);
					m_PlayerControl.LeftArmIK().IKLimb().SetHandTargetRotation(m_IKInfo[0].m_WeaponAttachRotation);
				}
				else
				{
					m_PlayerControl.LeftArmIK().IKLimb().SetHandTarget(m_PlayerControl.LeftArmIK().m_HandTarget.transform);
					m_PlayerControl.LeftArmIK().IKLimb().ResetHand();
					m_PlayerControl.LeftArmIK().IKLimb().SetHandRotationPolicy(LimbIK.HandRotations.KeepLocalRotation);
				}
	
				// The right hand always keeps its local rotation for these IK types.
				m_PlayerControl.RightArmIK().IKLimb().SetHandRotationPolicy(LimbIK.HandRotations.KeepLocalRotation);
			}
		}
		
		// The new weapon becomes current only after the old one is removed and the new one is
		// built.
		m_CurrentWeaponIndex = m_RequestedWeaponIndex;
		m_CurrentWeaponData = wpNewData;

		if( m_CurrentWeaponData != null )
		{
			if(m_MaterialManager)
			{
				// Refresh runs after the new weapon's materials were cached above.
				m_MaterialManager.Refresh();
			}

			if( m_CurrentWeaponIndex != WEAPONINDEX_VEHICLEWEAPON )
			{
				SetupLODGroupForWeapon();
			}
		}
		
		// For example, a vehicle reporting 2 weapons gives true, and a hand weapon with only half
		// 1 instantiated gives false.
		if( m_CurrentWeaponIndex == WEAPONINDEX_VEHICLEWEAPON )
		{
			m_DualWeapons = m_GroundVehicleInterface.WeaponCount() > 1;
		}
		else
		{
			m_DualWeapons = m_Weapons[0].m_GameObject != null && m_Weapons[1].m_GameObject != null;
		}
		
		if( m_ModuleController )
		{
			// The module controller is told after the current index and data are set, so it sees
			// the new weapon.
			m_ModuleController.WeaponChange();
		}
		
		// The prefix is rebuilt last, from the new weapon data, or from the default when nothing
		// is out.
		SetCurrentWeaponAnimPrefix();

		m_DoingWeaponChange = false;
	}
	
	protected void SetupLODGroupForWeapon()
	{
		// LODs are built for each instantiated half from the transition heights stored with that
		// half's prefab; halves without heights keep whatever setup they already have.
		for( int i = 0;i < 2;i++ )
		{
			if( m_Weapons[i].m_GameObject != null )
			{
				float[] lodTransitionHeights = (i == 0) ? 
					m_PlayerInterface.GetWeaponPrefabData().m_WeaponPrefabs[m_CurrentWeaponIndex].m_Weapon1LodTransitionHeights : 
					m_PlayerInterface.GetWeaponPrefabData().m_WeaponPrefabs[m_CurrentWeaponIndex].m_Weapon2LodTransitionHeights;

				if( lodTransitionHeights == null || lodTransitionHeights.Length == 0 )
				{
					continue;
				}

				// The LOD group goes on the RobotWeapon-tagged child, not on the instance root.
				GameObject wepObj = GameObjectExtensions.FindChildGameObjectByTag(m_Weapons[i].m_GameObject, "RobotWeapon", true);
				LODGroup lodGroup = wepObj.GetOrAddComponent<LODGroup>();
				Renderer[] renderers = wepObj.GetComponentsInChildren<Renderer>();
				// Always three levels: heights are read at indices 0 to 2, so a non-empty height
				// array needs at least three entries.
				LOD[] lods = new LOD[3];
				
				for( int j = 0;j < lods.Length;j++ )
				{
					List<Renderer> lodRenderers = new List<Renderer>();
					// A per-iteration copy for the lambda below.
					int lodLevel = j;
					// Renderers are sorted by a case-insensitive _lodN name suffix; for example,
					// Barrel_LOD1 lands in level 1, and a renderer without such a suffix is in no
					// level.
					renderers.ForEach(
						(Renderer renderer) =>
						{
							if( renderer.name.EndsWith("_lod" + lodLevel, System.StringComparison.OrdinalIgnoreCase) )
							{
								lodRenderers.Add(renderer);
							}
						}
					);
					
					lods[j] = new LOD(lodTransitionHeights[j], lodRenderers.ToArray() );
				}
				
				lodGroup.SetLODS( lods );
			}
		}
	}
	
	public Vector3 DefaultTargetAimDirection()
	{
		// Unit vector from this object toward m_DefaultTargetPosition.
		return (m_DefaultTargetPosition - this.gameObject.transform.position).normalized;
	}
	
	protected void MuzzleFlash( Vector3 position, Quaternion rotation, int who = 0, bool additional = false )
	{
		if( m_DisableWeaponVFX )
			return;

		// The previous flash for this half and its extras are stopped first, so each call restarts
		// the effect.
		StopVFX(ref m_VfxMuzzleFlash, who);
		StopVFXList(ref m_VfxMuzzleFlashAdditional, who);

		GameObject MFPrefab = MuzzleFlashVFXPrefab(additional);
		
		if( MFPrefab != null && !IsVFXActive(ref m_VfxMuzzleFlash, who) )
		{
			GameObject VFXParent = null;
			
			// The vehicle weapon's object comes from the vehicle interface; hand weapons use the
			// half's instance.
			if( m_CurrentWeaponIndex == WEAPONINDEX_VEHICLEWEAPON )
			{
				VFXParent = m_GroundVehicleInterface.GameObjectWeapon(who);
			}
			else
			{
				VFXParent = m_Weapons[who].m_GameObject;
			}
			
			// If that half has no object, no flash is played, and the additional flashes are
			// skipped too.
			if (VFXParent == null)
				return;

			Transform target = null;
			// Only beam weapons pass a target, and GetCurrentTarget returns null in this class.
			if (m_CurrentWeaponData.m_WeaponType == WeaponType.Beam)
				target = GetCurrentTarget();

			Timeline tl = MFPrefab.GetComponent<Timeline>();
			if( tl )
			{
				// Timelines that need an owner are attached to the weapon object; the others are
				// played at the given position and rotation under it.
				if( tl.RequiresOwner() )
				{
					m_VfxMuzzleFlash[who] = VisualEffect.Play(MFPrefab, VFXParent, null, 0, 1, target);
				}
				else
				{
					m_VfxMuzzleFlash[who] = VisualEffect.Play(MFPrefab, position, rotation, 0, VFXParent, target: target);
				}
			}
			else
			{
				m_VfxMuzzleFlash[who] = VisualEffect.Play(MFPrefab, position, rotation, 0, VFXParent, target: target);
			}
		}

		AddAdditionalMuzzleFlashVFX(who, additional, position, rotation);
	}

	protected void BodyVFX( int who = 0, bool additional = false )
	{
		if( m_DisableWeaponVFX )
			return;

		GameObject BodyPrefab = BodyVFXPrefab(additional);

		// A body effect already playing for this half is kept, and only its aim is updated below.
		if( BodyPrefab != null && !IsVFXActive(ref m_VfxBody, who) )
		{
			if( m_CurrentWeaponIndex == WEAPONINDEX_VEHICLEWEAPON )
			{
				m_VfxBody[who] = VisualEffect.Play( BodyPrefab, m_PlayerControl.GetPhysicsVehicleObject() );
			}
			else
			{
				m_VfxBody[who] = VisualEffect.Play( BodyPrefab, this.gameObject );
			}
		}

		if( m_VfxBody[who] != null )
		{
			m_VfxBody[who].SetAimDirection( m_ModuleController.AimY );
		}
		AddAdditionalBodyVFX( who, additional );
	}

	public GameObject ProjectilePrefab(bool additional = false)
	{
		// Lookup order: special module data when additional is true, or primary module data
		// otherwise, both at m_CurrentModuleIndex; then the weapon's own prefab. It is not
		// affected by the VFX disable flag and has no module override step.
		if( m_CurrentWeaponIndex != WEAPONINDEX_NONE )
		{
			if( additional )
			{
				if( m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_ProjectilePrefab )
				{
					return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_ProjectilePrefab;
				}
			}
			else if( m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_ProjectilePrefab )
			{
				return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_ProjectilePrefab;
			}
			
			return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_ProjectilePrefab;
		}
		return null;
	}
	
	public GameObject BeamPrefab(bool additional = false)
	{
		if( m_DisableWeaponVFX )
			return null;

		if( m_CurrentWeaponIndex != WEAPONINDEX_NONE )
		{
			// Three-stage lookup shared by the VFX getters: a ModuleController override for this
			// slot wins; otherwise the module entry at m_CurrentModuleIndex (special when
			// additional, primary otherwise); otherwise the weapon-wide prefab. An additional
			// request with no special entry falls back to the weapon-wide prefab, not to the
			// primary entry.
			GameObject gameObject = m_ModuleController.GetWeaponVFXOverride( ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.BeamPrefab, m_CurrentWeaponIndex, additional );
			if( gameObject != null )
			{
				return gameObject;
			}
			
			if( additional )
			{
				if( m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_BeamPrefab )
				{
					return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_BeamPrefab;
				}
			}
			else if( m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_BeamPrefab )
			{
				return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_BeamPrefab;
			}

			return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_BeamPrefab;
		}
		return null;
	}
	
	public GameObject BeamNoTargetPrefab(bool additional = false)
	{
		if( m_DisableWeaponVFX )
			return null;

		if( m_CurrentWeaponIndex != WEAPONINDEX_NONE )
		{
			// Same three-stage lookup as BeamPrefab, for the no-target variant.
			GameObject gameObject = m_ModuleController.GetWeaponVFXOverride( ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.BeamNoTargetPrefab, m_CurrentWeaponIndex, additional );
			if( gameObject != null )
			{
				return gameObject;
			}
			
			if( additional )
			{
				if( m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_BeamNoTargetPrefab )
				{
					return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_BeamNoTargetPrefab;
				}
			}
			else if( m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_BeamNoTargetPrefab )
			{
				return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_BeamNoTargetPrefab;
			}

			return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_BeamNoTargetPrefab;
		}
		return null;
	}
	
	public GameObject OverheatChargePrefab(bool additional = false)
	{
		if( m_DisableWeaponVFX )
			return null;

		if( m_CurrentWeaponIndex != WEAPONINDEX_NONE )
		{
			// Same three-stage lookup as BeamPrefab.
			GameObject gameObject = m_ModuleController.GetWeaponVFXOverride( ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.OverheatChargePrefab, m_CurrentWeaponIndex, additional );
			if( gameObject != null )
			{
				return gameObject;
			}
			
			if( additional )
			{
				if( m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_OverheatChargePrefab )
				{
					return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_OverheatChargePrefab;
				}
			}
			else if( m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_OverheatChargePrefab )
			{
				return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_OverheatChargePrefab;
			}
							
			return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_OverheatChargePrefab;
		}
		return null;
	}
	
	public GameObject CoolingPrefab(bool additional = false)
	{
		if( m_DisableWeaponVFX )
			return null;

		if( m_CurrentWeaponIndex != WEAPONINDEX_NONE )
		{
			GameObject gameObject = m_ModuleController.GetWeaponVFXOverride( ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.CoolingPrefab, m_CurrentWeaponIndex, additional );
			if( gameObject != null )
			{
				return gameObject;
			}
			
			if( additional )
			{
				if( m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_CoolingPrefab )
				{
					return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_CoolingPrefab;
				}
			}
			else if( m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_CoolingPrefab )
			{
				return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_CoolingPrefab;
			}
				
			return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_CoolingPrefab;
		}
		return null;
	}
	
	public GameObject ProjectileVFXPrefab(bool additional = false)
	{
		if( m_DisableWeaponVFX )
			return null;

		if( m_CurrentWeaponIndex != WEAPONINDEX_NONE )
		{
			GameObject gameObject = m_ModuleController.GetWeaponVFXOverride( ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ProjectileVFXPrefab, m_CurrentWeaponIndex, additional );
			if( gameObject != null )
			{
				return gameObject;
			}
			
			// Unlike the other getters there is no weapon-wide fallback: with no override and no
			// module entry, this returns null.
			if( additional )
			{
				if( m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_ProjectileVFXPrefab )
				{
					return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_ProjectileVFXPrefab;
				}
			}
			else if( m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_ProjectileVFXPrefab )
			{
				return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_ProjectileVFXPrefab;
			}
		}
		return null;
	}
	
	public GameObject MuzzleFlashVFXPrefab(bool additional = false)
	{
		if( m_DisableWeaponVFX )
			return null;

		if( m_CurrentWeaponIndex != WEAPONINDEX_NONE )
		{
			GameObject gameObject = m_ModuleController.GetWeaponVFXOverride( ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.MuzzleFlashVFXPrefab, m_CurrentWeaponIndex, additional );
			if( gameObject != null )
			{
				return gameObject;
			}
			
			if( additional )
			{
				if( m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_MuzzleFlashVFXPrefab != null )
				{
					return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_MuzzleFlashVFXPrefab;
				}
			}
			else if( m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_MuzzleFlashVFXPrefab != null )
			{
				return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_MuzzleFlashVFXPrefab;
			}
		}
		return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_MuzzleFlashVFXPrefab;
	}
	
	public GameObject BodyVFXPrefab(bool additional = false)
	{
		if( m_DisableWeaponVFX )
			return null;

		if( m_CurrentWeaponIndex != WEAPONINDEX_NONE )
		{
			GameObject gameObject = m_ModuleController.GetWeaponVFXOverride( ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.BodyVFXPrefab, m_CurrentWeaponIndex, additional );
			if( gameObject != null )
			{
				return gameObject;
			}
			
			if( additional )
			{
				if( m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_BodyVFXPrefab != null )
				{
					return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_BodyVFXPrefab;
				}
			}
			else if( m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_BodyVFXPrefab != null )
			{
				return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_BodyVFXPrefab;
			}
		}
		return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_BodyVFXPrefab;
	}
	
	public GameObject ImpactVFXPrefab( out GameObject impactDecal, bool additional = false)
	{
		if( m_DisableWeaponVFX )
		{
			impactDecal = null;
			return null;
		}

		if( m_CurrentWeaponIndex != WEAPONINDEX_NONE )
		{
			GameObject gameObject = m_ModuleController.GetWeaponVFXOverride( ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactVFXPrefab, m_CurrentWeaponIndex, additional );
			// The decal override is looked up alongside the VFX override and returned with it;
			// when the VFX comes from module data, the decal comes from the same entry.
			impactDecal = m_ModuleController.GetWeaponVFXOverride( ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactDecal, m_CurrentWeaponIndex, additional );
			if( gameObject != null )
			{
				return gameObject;
			}
			
			if( additional )
			{
				if( m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_ImpactVFXPrefab )
				{
					impactDecal = m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_ImpactDecal;
					return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_ImpactVFXPrefab;
				}
			}
			else if( m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_ImpactVFXPrefab )
			{
				impactDecal = m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_ImpactDecal;
				return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_ImpactVFXPrefab;
			}
		}
		// With no override and no module entry, both outputs are null, even if a decal override
		// was found, since there is no weapon-wide impact fallback.
		impactDecal = null;
		return null;
	}
	
	public GameObject MeleeAttackVFXPrefab( MeleeAttackType a_Type, bool additional = false )
	{
		if( m_DisableWeaponVFX )
			return null;

		// The attack type doubles as the array index; for example, Heavy is 2.
		int idx = (int)a_Type;
		
		if( m_CurrentWeaponIndex != WEAPONINDEX_NONE )
		{
			// The override type is offset from MeleeAttackVFXPrefab_Light by the attack type, so
			// Heavy asks for the entry two after Light.
			GameObject gameObject = m_ModuleController.GetWeaponVFXOverride( (ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType)((int)ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.MeleeAttackVFXPrefab_Light + (int)a_Type), m_CurrentWeaponIndex, additional );
			if( gameObject != null )
			{
				return gameObject;
			}
			
			if( additional )
			{
				// Module arrays are bounds-checked; a short or missing array falls through to the
				// weapon-wide array and then to null.
				if( m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_MeleeAttackVFXPrefab != null && m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_MeleeAttackVFXPrefab.Length > idx )
				{
					return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_MeleeAttackVFXPrefab[idx];
				}
			}
			else if( m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_MeleeAttackVFXPrefab != null && m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_MeleeAttackVFXPrefab.Length > idx )
			{
				return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_MeleeAttackVFXPrefab[idx];
			}
		}
		if( m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_MeleeAttackVFXPrefab != null && m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_MeleeAttackVFXPrefab.Length > idx )
		{
			return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_MeleeAttackVFXPrefab[idx];
		}
		return null;
	}
	
	public GameObject FullyChargedPrefab(bool additional = false)
	{
		if( m_DisableWeaponVFX )
			return null;

		if( m_CurrentWeaponIndex != WEAPONINDEX_NONE )
		{
			GameObject gameObject = m_ModuleController.GetWeaponVFXOverride( ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.FullyChargedVFXPrefab, m_CurrentWeaponIndex, additional );
			if( gameObject != null )
			{
				return gameObject;
			}
			
			if( additional )
			{
				if( m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_FullyChargedVFXPrefab )
				{
					return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_SpecialModuleData[m_CurrentModuleIndex].m_FullyChargedVFXPrefab;
				}
			}
			else if( m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_FullyChargedVFXPrefab )
			{
				return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_PrimaryModuleData[m_CurrentModuleIndex].m_FullyChargedVFXPrefab;
			}
			
			return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_FullyChargedVFXPrefab;
		}
		return null;
	}
	
	/// <summary>
	/// Returns the whole current WeaponData as the audio config asset, or null with no weapon out.
	/// </summary>
	public Object AudioEventNameConfigAsset
	{
		get
		{
			if( m_CurrentWeaponIndex != WEAPONINDEX_NONE )
			{
				return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex];
			}
			else
			{
				return null;
			}
		}
	}
	
	public string[] WeaponNamesForAudio
	{
		get
		{
			if( m_CurrentWeaponIndex != WEAPONINDEX_NONE )
			{
				return m_PlayerInterface.GetBotData().m_WeaponData[m_CurrentWeaponIndex].m_WeaponNamesForAudio;
			}
			else
			{
				return null;
			}
		}
	}
	
	public UnityEngine.GameObject GetWeaponLeft()
	{
		// For the vehicle, the weapon object is the parent of target B of vehicle weapon 0.
		if(m_CurrentWeaponIndex == WEAPONINDEX_VEHICLEWEAPON)
		{
			if( m_GroundVehicleInterface.GameObjectWeaponTargetB(0) == null )
				return null;
				
			return m_GroundVehicleInterface.GameObjectWeaponTargetB(0).transform.parent.gameObject;
		}
		else
		{
			if(m_Weapons[0] == null)
				return null;
				
			return m_Weapons[0].m_GameObject;
		}
	}
	
	public UnityEngine.GameObject GetWeaponRight()
	{
		if(m_CurrentWeaponIndex == WEAPONINDEX_VEHICLEWEAPON)
		{
			// The vehicle's right weapon exists only when it reports more than one.
			if( m_GroundVehicleInterface.WeaponCount() <= 1 )
				return null;
				
			if( m_GroundVehicleInterface.GameObjectWeaponTargetB(1) == null )
				return null;
			
			return m_GroundVehicleInterface.GameObjectWeaponTargetB(1).transform.parent.gameObject;
		}
		else
		{
			if(m_Weapons[1] == null)
				return null;
				
			return m_Weapons[1].m_GameObject;
		}
	}
	
	/// <summary>
	/// True only when the current projectile prefab carries a Projectile component of type
	/// Parabolic; no prefab or no component gives false.
	/// </summary>
	protected bool IsParabolic( bool additional )
	{
		GameObject gameObject = this.ProjectilePrefab(additional);
		if( gameObject != null )
		{
			Projectile projectileInterface = gameObject.GetComponent<Projectile>();
			if( projectileInterface != null && projectileInterface.m_Type == Projectile.Type.Parabolic )
			{
				return true;
			}
		}
		return false;
	}

	protected void AttachVFXConditional( int who, GameObject prefab, ref VisualEffect[] attachNoun, bool ignoresFiringMode = false )
	{
		if( prefab == null )
			return;

		// Attaches only when this half holds no effect reference, so repeated calls do not stack
		// effects.
		if( attachNoun[who] == null )
		{
			AttachVFX( who, prefab, ref attachNoun, ignoresFiringMode );
		}
	}

	protected void AttachVFX( int who, GameObject prefab, ref VisualEffect[] attachNoun, bool ignoresFiringMode = false )
	{
		if( prefab == null )
			return;

		// temp picks the object to attach to, while who stays the storage slot, so the effect is
		// stored under the caller's index even when redirected.
		int temp = who;
		
		GameObject parent = null;
		
		if( m_CurrentWeaponIndex == WEAPONINDEX_VEHICLEWEAPON )
		{
			// ignoresFiringMode attaches to the vehicle weapon object itself; otherwise the effect
			// goes on its target B.
			if(ignoresFiringMode)
				parent = m_GroundVehicleInterface.GameObjectWeapon(temp);
			else
			{
				parent = m_GroundVehicleInterface.GameObjectWeaponTargetB(temp);
			}
		}
		else
		{
			// With a single hand weapon, requests for half 0 use half 1's objects.
			if(temp == 0 && !m_DualWeapons)
				temp = 1;
			
			// Melee weapons and ignoresFiringMode requests use the weapon object rather than
			// target B.
			if(IsMeleeWeapon() || ignoresFiringMode)
				parent = m_Weapons[temp].m_GameObject;
			else
			{
				parent = m_Weapons[temp].m_TargetB.gameObject;
			}
		}
		
		if (parent == null)
		{
			Logging.Logger.Error( GameLog.PLAYER, "AttachVFX failed to find Loc_TargetingB." );
			return;
		}
		
		// Without ignoresFiringMode the effect is played on target B's parent, one level above the
		// marker.
		if( ignoresFiringMode )
		{
			attachNoun[who] = VisualEffect.Play( prefab, parent );
		}
		else
		{
			attachNoun[who] = VisualEffect.Play( prefab, parent.transform.parent.gameObject );
		}

		if( m_CurrentWeaponIndex != WEAPONINDEX_VEHICLEWEAPON )
		{	
			// Hand weapon effects get a 90 degree turn about their own Y axis; vehicle effects
			// keep the spawn rotation.
			attachNoun[who].transform.Rotate(0.0f,90.0f,0.0f);
		}
		
	}
	
	/// <summary>
	/// Both overloads defer to VisualEffect.IsActive for a single entry; who and index are not
	/// range-checked.
	/// </summary>
	protected bool IsVFXActive( ref VisualEffect[] vfx, int who )
	{
		return VisualEffect.IsActive( vfx[who] );
	}
	
	protected bool IsVFXActive( ref List<VisualEffect>[] vfxList, int who, int index )
	{
		return VisualEffect.IsActive( vfxList[who][index] );
	}
	
	/// <summary>
	/// Only active entries are stopped and nulled; inactive references are left in place.
	/// </summary>
	protected void StopVFX( ref VisualEffect[] vfx, bool playStopFx = true )
	{
		for( int i = 0; i < vfx.Length; ++i )
		{
			if( IsVFXActive( ref vfx, i ) )
			{
				vfx[i].Stop( playStopFx );
				vfx[i] = null;
			}
		}
	}
	
	/// <summary>
	/// Single-half variant, used by MuzzleFlash before replaying.
	/// </summary>
	protected void StopVFX( ref VisualEffect[] vfx, int who, bool playStopFx = true )
	{
		if( IsVFXActive( ref vfx, who ) )
		{
			vfx[who].Stop( playStopFx );
			vfx[who] = null;
		}
	}
	
	/// <summary>
	/// Active effects are stopped, and each list is cleared whether or not its entries were active.
	/// </summary>
	protected void StopVFXList( ref List<VisualEffect>[] vfxList, bool playStopFx = true )
	{
		for( int i = 0; i < vfxList.Length; ++i )
		{
			for( int j = 0; j < vfxList[i].Count; ++j )
			{
				if( IsVFXActive( ref vfxList, i, j ) )
				{
					vfxList[i][j].Stop( playStopFx );
				}
			}
			vfxList[i].Clear();
		}
	}
	
	/// <summary>
	/// Single-half list variant; the list is emptied afterwards in every case.
	/// </summary>
	protected void StopVFXList( ref List<VisualEffect>[] vfxList, int who, bool playStopFx = true )
	{
		for( int i = 0; i < vfxList[who].Count; ++i )
		{
			if( IsVFXActive( ref vfxList, who, i ) )
			{
				vfxList[who][i].Stop( playStopFx );
			}
		}
		vfxList[who].Clear();
	}
	
	//-------------------------------------------------
	
	public bool AreTagsPresentForCurrentWeapon( string[] tags )
	{
		// Exact, case-sensitive comparison; blank entries in tags are skipped, and a weapon with a
		// blank tag never matches.
		if( m_CurrentWeaponData && (!m_CurrentWeaponData.m_Tag.IsNullOrWhiteSpace()) && tags != null && tags.Length > 0 )
		{
			for( int i = 0; i < tags.Length; ++i )
			{
				if( (!tags[i].IsNullOrWhiteSpace()) && m_CurrentWeaponData.m_Tag.Equals(tags[i]))
				{
					return true;
				}
			}
		}
		return false;
	}
	
	protected Vector3 GetXYAngles( Vector3 lookDir )
	{
		float x;
		float y;
		
		// Yaw comes from atan2 of x and z, and pitch from asin of y over the length; the result is
		// (-pitch, yaw, 0). For example, (0, 1, 1) has yaw 0 and length about 1.414, and
		// asin(0.707) is 45, so the result is (-45, 0, 0).
		y = (Mathf.Atan2(lookDir.x,lookDir.z)*Mathf.Rad2Deg);
		
		float mag = lookDir.magnitude;
		x = Mathf.Asin( lookDir.y/mag ) * Mathf.Rad2Deg;
		
		return new Vector3(-x,y,0.0f);
	}
	
	protected void DoImpactVFX( GameObject impactVFXPrab, GameObject[] additionalImpactVFXPrabs, GameObject impactDecalPrefab, GameObject[] additionalImpactDecalPrefabs, GameObject trailParent, Vector3 impactPosition, bool overrideStartPos = false )
	{
		if( m_DisableWeaponVFX )
			return;

		// This object's position is the start point when overrideStartPos is set and no capsule or
		// box collider is found among the children.
		Vector3 sourceImpactPoint = this.transform.position;
		if(!overrideStartPos)
		{
			//attach to end of beam
			if(m_CurrentWeaponIndex == WEAPONINDEX_VEHICLEWEAPON)
			{
				// Otherwise the start is the end of the firing half: target B of vehicle weapon 1,
				// or of hand half 1.
				sourceImpactPoint = m_GroundVehicleInterface.WeaponTargetB(1);
			}
			else
			{
				sourceImpactPoint = m_Weapons[1].WeaponTargetB();
			}
		}
		else
		{
			// With overrideStartPos, the centre of this object's capsule collider is used, or
			// failing that the centre of its box collider.
			CapsuleCollider capsule = this.GetComponentInChildren<CapsuleCollider>();
			BoxCollider box = this.GetComponentInChildren<BoxCollider>();
			if( capsule != null )
			{
				sourceImpactPoint = capsule.bounds.center;
			}
			else if( box != null )
			{
				sourceImpactPoint = box.bounds.center;
			}
		}
		
		Vector3 spawnPos = impactPosition;
		// Fallback rotation if no collider is hit, built from the direction pointing from the
		// impact back toward the source.
		Quaternion rot = VectorHelper.AlignToDir(sourceImpactPoint - impactPosition);
		
		// The trail parent's colliders are tried in the order capsule, box, any; only the first
		// kind found is raycast, so a missed capsule is not retried against a box.
		CapsuleCollider tempCapsule = trailParent.GetComponentInChildren<CapsuleCollider>();
		BoxCollider tempBox = trailParent.GetComponentInChildren<BoxCollider>();
		Collider collider = trailParent.GetComponentInChildren<Collider>();
		
		Vector3 impactDir = impactPosition - sourceImpactPoint;
		
		Ray ray = new Ray();
		ray.direction = impactDir.normalized;
		ray.origin = sourceImpactPoint;
		RaycastHit hit = new RaycastHit();
		
		// The ray length is twice the source-to-impact distance, so a surface slightly past the
		// reported point is still found; for example, an impact 10 units away is tested up to 20
		// units.
		if( tempCapsule != null )
		{
			if( tempCapsule.Raycast(ray,out hit,impactDir.magnitude * 2.0f) )
			{
				spawnPos = hit.point;
				// On a hit, the effect moves onto the surface and faces along its normal.
				rot = Quaternion.FromToRotation(Vector3.forward, hit.normal);
			}
		}
		else if( tempBox != null )
		{
			if( tempBox.Raycast(ray,out hit,impactDir.magnitude * 2.0f) )
			{
				spawnPos = hit.point;
				rot = Quaternion.FromToRotation(Vector3.forward, hit.normal);
			}
		}
		else if( collider != null )
		{
			if( collider.Raycast(ray,out hit,impactDir.magnitude * 2.0f) )
			{
				spawnPos = hit.point;
				rot = Quaternion.FromToRotation(Vector3.forward, hit.normal);
			}
		}
		
		// Effects are parented to the trail parent's own parent when it has one.
		GameObject parentObj = (trailParent.transform.parent != null) ? trailParent.transform.parent.gameObject : trailParent;
		if( impactVFXPrab != null )
		{
			Timeline tl = impactVFXPrab.GetComponent<Timeline>();
			// Owner-requiring timelines are attached without a position; the others spawn at the
			// computed point and rotation.
			if( tl && tl.RequiresOwner())
			{
				VisualEffect.Play( impactVFXPrab, parentObj, this.gameObject );
			}
			else
			{
				VisualEffect.Play( impactVFXPrab, spawnPos, rot, 0, parentObj, this.gameObject );
			}
		}
		
		if( additionalImpactVFXPrabs != null )
		{
			for( int i = 0;i < additionalImpactVFXPrabs.Length;i++ )
			{
				Timeline tl = additionalImpactVFXPrabs[i].GetComponent<Timeline>();
				if( tl && tl.RequiresOwner())
				{
					VisualEffect.Play( additionalImpactVFXPrabs[i], parentObj, this.gameObject );
				}
				else
				{
					VisualEffect.Play( additionalImpactVFXPrabs[i], spawnPos, rot, 0, parentObj, this.gameObject );
				}
			}
		}
		
		// Decals need a real surface hit, so they are skipped when no raycast succeeded and hit is
		// still the default value.
		if( !hit.Equals(default(RaycastHit)) )
		{
			if( impactDecalPrefab != null )
			{
				DecalManager.AddDecal(impactDecalPrefab, hit);
			}
			
			if( additionalImpactDecalPrefabs != null )
			{
				for( int i = 0; i < additionalImpactDecalPrefabs.Length; i++ ) 
				{
					DecalManager.AddDecal(additionalImpactDecalPrefabs[i], hit);
				}
			}
		}
	}
	
	protected void CreateAdditionalBeamVFX( GameObject[] list, int who )
	{
		if( m_DisableWeaponVFX )
			return;

		// temp keeps the caller's half for storage, while who may be redirected to half 1 when
		// there is a single weapon.
		int temp = who;
		GameObject parent = null;
		
		if( m_CurrentWeaponIndex == WEAPONINDEX_VEHICLEWEAPON )
		{
			parent = m_GroundVehicleInterface.GameObjectWeapon(who);
		}
		else
		{
			if(who == 0 && !m_DualWeapons)
				who = 1;
			
			parent = m_Weapons[who].m_GameObject;
		}
		
		if (parent == null)
		{
			Logging.Logger.Error( GameLog.PLAYER, "CreateAdditionalBeamVFX failed to find Loc_TargetingB." );
			return;
		}
			
		for( int i = 0; i < list.Length; ++i ) 
		{
			// Additional beams attach to the weapon object itself, not to target B.
			VisualEffect vfxBeam = VisualEffect.Play( list[i], parent );
			if( m_CurrentWeaponIndex != WEAPONINDEX_VEHICLEWEAPON )
			{	
				vfxBeam.transform.Rotate(0.0f,90.0f,0.0f);
			}
			m_VfxBeamAdditional[temp].Add( vfxBeam );
		}
	}
	
	protected void CreateAdditionalVFX( GameObject[] list, int who, ref List<VisualEffect> l )
	{
		if( m_DisableWeaponVFX )
			return;

		GameObject parent = null;
		
		if( m_CurrentWeaponIndex == WEAPONINDEX_VEHICLEWEAPON )
		{
			// Vehicle additions go on target B of that vehicle weapon; hand additions go on target
			// B, or on the weapon object for melee.
			parent = m_GroundVehicleInterface.GameObjectWeaponTargetB(who);
		}
		else
		{
			if(who == 0 && !m_DualWeapons)
				who = 1;
			
			if(IsMeleeWeapon())
				parent = m_Weapons[who].m_GameObject;
			else
			{
				parent = m_Weapons[who].m_TargetB.gameObject;
			}
		}
		
		if (parent == null)
		{
			Logging.Logger.Error( GameLog.PLAYER, "CreateAdditionalVFX failed to find Loc_TargetingB." );
			return;
		}
		
		for( int i = 0; i < list.Length; ++i ) 
		{
			VisualEffect vfx = null;
			// Played on the parent of that object, matching AttachVFX without ignoresFiringMode.
			vfx = VisualEffect.Play( list[i], parent.transform.parent.gameObject );
			if( m_CurrentWeaponIndex != WEAPONINDEX_VEHICLEWEAPON )
			{	
				vfx.transform.Rotate(0.0f,90.0f,0.0f);
			}
			// Stored in the caller-supplied list, which the callers pass as the per-half list.
			l.Add( vfx );
		}
	}

	protected void AddAdditonalBeamVFX( int who, bool additional = false)
	{
		if( m_DisableWeaponVFX )
			return;

		// The module controller supplies extra prefabs to spawn alongside the main effect; null
		// means there are none.
		GameObject[] vfxList = m_ModuleController.GetWeaponVFXAdditions( ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.BeamPrefab, m_CurrentWeaponIndex, additional );
		if( vfxList == null )
		{
			return;
		}
		
		CreateAdditionalBeamVFX( vfxList, who );
	}
	
	protected void AddAdditonalBeamNoTargetVFX( int who, bool additional = false)
	{
		if( m_DisableWeaponVFX )
			return;

		GameObject[] vfxList = m_ModuleController.GetWeaponVFXAdditions( ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.BeamNoTargetPrefab, m_CurrentWeaponIndex, additional );
		if( vfxList == null )
		{
			return;
		}
		
		CreateAdditionalBeamVFX( vfxList, who );
	}
	
	protected void AddAdditionalOverheatChargeVFX( int who, bool additional = false)
	{
		if( m_DisableWeaponVFX )
			return;

		GameObject[] vfxList = m_ModuleController.GetWeaponVFXAdditions( ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.OverheatChargePrefab, m_CurrentWeaponIndex, additional );
		if( vfxList == null )
		{
			return;
		}
		
		// Spawns only when the list is empty, so the charge additions are not duplicated while
		// they are held.
		if( m_VfxOverheatChargeAdditional[who].Count == 0 )
		{
			CreateAdditionalVFX( vfxList, who, ref m_VfxOverheatChargeAdditional[who] );
		}
	}
	
	protected void AddAdditionalFullyChargedVFX( int who, bool additional = false)
	{
		if (m_DisableWeaponVFX)
			return;

		GameObject[] vfxList = m_ModuleController.GetWeaponVFXAdditions( ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.FullyChargedVFXPrefab, m_CurrentWeaponIndex, additional );
		if( vfxList == null )
		{
			return;
		}

		CreateAdditionalVFX( vfxList, who, ref m_VfxFullyChargedAdditional[who] );
	}

	protected void AddAdditionalCoolingVFX( int who, bool additional = false)
	{
		if( m_DisableWeaponVFX )
			return;

		GameObject[] vfxList = m_ModuleController.GetWeaponVFXAdditions( ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.CoolingPrefab, m_CurrentWeaponIndex, additional );
		if( vfxList == null )
		{
			return;
		}

		CreateAdditionalVFX( vfxList, who, ref m_VfxCoolingAdditional[who] );
	}
	
	protected void AddAdditionalMuzzleFlashVFX( int who, bool additional, Vector3 position, Quaternion rotation)
	{
		if (m_DisableWeaponVFX)
			return;

		GameObject[] vfxList = m_ModuleController.GetWeaponVFXAdditions( ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.MuzzleFlashVFXPrefab, m_CurrentWeaponIndex, additional );
		if( vfxList == null )
		{
			return;
		}

		for( int i = 0; i < vfxList.Length; ++i ) 
		{
			VisualEffect vfx = null;
			Timeline tl = vfxList[i].GetComponent<Timeline>();
			
			GameObject visualEffectParent = null;

			if( m_CurrentWeaponIndex == WEAPONINDEX_VEHICLEWEAPON )
			{
				visualEffectParent = m_GroundVehicleInterface.GameObjectWeapon(who);
			}
			else
			{
				visualEffectParent = m_Weapons[who].m_GameObject;
			}

			if( tl )
			{
				if( tl.RequiresOwner() )
				{
					vfx = VisualEffect.Play( vfxList[i], visualEffectParent );
				}
				else
				{
					vfx = VisualEffect.Play( vfxList[i], position, rotation, 0, visualEffectParent );
				}
			}
			else
			{
				vfx = VisualEffect.Play( vfxList[i], position, rotation, 0, visualEffectParent );
			}
			// Only effects that actually started are tracked.
			if( vfx != null )
			{
				m_VfxMuzzleFlashAdditional[who].Add( vfx );
			}
		}
	}

	protected void AddAdditionalMeleeVFX( MeleeAttackType attackType, int who, bool additional = false )
	{
		if( m_DisableWeaponVFX )
			return;

		GameObject[] vfxList = m_ModuleController.GetWeaponVFXAdditions((ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType)((int)ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.MeleeAttackVFXPrefab_Light + (int)attackType), m_CurrentWeaponIndex, additional);
		if( vfxList == null )
		{
			return;
		}

		for( int i = 0; i < vfxList.Length; ++i ) 
		{
			// Melee additions attach to the weapon object of that half.
			VisualEffect vfx = VisualEffect.Play( vfxList[i], m_Weapons[who].m_GameObject );
			if( vfx != null )
			{
				m_VfxMeleeAdditional[who].Add( vfx );
			}
		}
	}
	
	protected void AddAdditionalBodyVFX( int who, bool additional )
	{
		if( m_DisableWeaponVFX )
			return;

		GameObject[] vfxList = m_ModuleController.GetWeaponVFXAdditions( ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.BodyVFXPrefab, m_CurrentWeaponIndex, additional );
		if( vfxList == null )
		{
			return;
		}

		// Finished body effects are pruned first; if any remain, they only get their aim updated,
		// so the set is spawned once and then kept.
		m_VfxBodyAdditional[who].RemoveAll( v => !VisualEffect.IsActive( v ) );
		if( m_VfxBodyAdditional[who].Count > 0 )
		{
			for( int j = 0; j < m_VfxBodyAdditional[who].Count; ++j )
			{
				m_VfxBodyAdditional[who][j].SetAimDirection( m_ModuleController.AimY );
			}
			return;
		}

		for( int i = 0; i < vfxList.Length; ++i ) 
		{
			VisualEffect vfx = null;
			if( m_CurrentWeaponIndex == WEAPONINDEX_VEHICLEWEAPON )
			{
				vfx = VisualEffect.Play( vfxList[i], m_PlayerControl.GetPhysicsVehicleObject() );
			}
			else
			{
				vfx = VisualEffect.Play( vfxList[i], this.gameObject );
			}
			if( vfx != null )
			{
				vfx.SetAimDirection( m_ModuleController.AimY );
				m_VfxBodyAdditional[who].Add( vfx );
			}
		}
	}
	
	//--------------
	
	public void SetWeaponRenderState(bool state)
	{
		// Only hand weapons in slots 0 to 2 have instances to show or hide.
		if( m_CurrentWeaponIndex < WEAPONINDEX_VEHICLEWEAPON && m_CurrentWeaponIndex != WEAPONINDEX_NONE )
		{
			for( int i = 0; i < 2; ++i )
			{
				if( m_Weapons[i].m_GameObject )
				{
					m_Weapons[i].SetRenderState( state );
				}
			}
		}
	}
	
	public Vector3 GetWeaponDirection( int who )
	{
		// Unnormalised vector from target A to target B; zero for the vehicle weapon or when
		// nothing is out.
		if( m_CurrentWeaponIndex < WEAPONINDEX_VEHICLEWEAPON && m_CurrentWeaponIndex != WEAPONINDEX_NONE && m_Weapons[who] != null )
			return m_Weapons[who].WeaponTargetB() - m_Weapons[who].WeaponTargetA();
		return Vector3.zero;
	}
	
	//debugging
	[RPC]
	public void SetDebugProjectilesRPC( bool on )
	{
		m_DebugProjectiles = on;
	}
	
	public bool GetDebugProjectiles()
	{
		return m_DebugProjectiles;
	}

	public void DisableWeaponVFX( bool isDisabled )
	{
		m_DisableWeaponVFX = isDisabled;
		// Turning VFX off stops every tracked effect, body effects included, without playing their
		// stop effects.
		if( m_DisableWeaponVFX )
		{
			StopVFX( ref m_VfxBeam, false );
			StopVFX( ref m_VfxOverheatCharge, false );
			StopVFX( ref m_VfxCooling, false );
			StopVFX( ref m_VfxMuzzleFlash, false );
			StopVFX( ref m_VfxMelee, false );
			StopVFX( ref m_VfxBody, false );
			StopVFX( ref m_VfxFullyCharged, false );
			
			StopVFXList( ref m_VfxBeamAdditional, false );
			StopVFXList( ref m_VfxOverheatChargeAdditional, false );
			StopVFXList( ref m_VfxCoolingAdditional, false );
			StopVFXList( ref m_VfxMuzzleFlashAdditional, false );
			StopVFXList( ref m_VfxMeleeAdditional, false );
			StopVFXList( ref m_VfxBodyAdditional, false );
			StopVFXList( ref m_VfxFullyChargedAdditional, false );
		}
	}

	public void DisableProjectileVFX( bool isDisabled )
	{
		m_DisableProjectileVFX = isDisabled;
	}

	public bool IsDualWeapon()
	{
		return m_DualWeapons;
	}
	
	void OnEnable()
	{
		// Each enable registers the debug commands, and each disable unregisters them.
		RegisterDebugCommands();
	}
	
	void OnDisable()
	{
		UnregisterDebugCommands();
	}

	static void RegisterDebugCommands()
	{
		DebugCommands.Register(
			DbgCmd.weapon_vfx,
			true,
			"Usage: 'weapon_vfx on/off'",
			(a, p) =>
			{
				bool on = DebugCommands.IsOn(a);
				// The command reaches every WeaponControl found in the scene; "on" enables VFX, so
				// the disable flag receives its inverse.
				FindObjectsOfType(typeof(WeaponControl)).ForEach( (wc) => { (wc as WeaponControl).DisableWeaponVFX(!on); } );
				return null;
			}
		);

		DebugCommands.Register(
			DbgCmd.projectile_vfx,
			true,
			"Usage: 'projectile_vfx on/off'",
			(a, p) =>
			{
				bool on = DebugCommands.IsOn(a);
				FindObjectsOfType(typeof(WeaponControl)).ForEach( (wc) => { (wc as WeaponControl).DisableProjectileVFX(!on); } );
				return null;
			}
		);
	}

	static void UnregisterDebugCommands()
	{
		DebugCommands.Unregister( DbgCmd.weapon_vfx );
		DebugCommands.Unregister( DbgCmd.projectile_vfx );
	}
	
	public Vector3 GetWeaponXAxis()
	{
		// Uses the first half that has an instance: the vector from target A to target B is turned
		// 90 degrees about world up and flattened. For example, a barrel along (0, 0, 1) gives (1,
		// 0, 0).
		if( m_CurrentWeaponIndex < WEAPONINDEX_VEHICLEWEAPON && m_CurrentWeaponIndex != WEAPONINDEX_NONE )
		{
			for( int i = 0; i < 2; ++i )
			{
				if( m_Weapons[i] != null && m_Weapons[i].m_GameObject != null )
				{
					Vector3 start	= m_Weapons[i].m_TargetA.position;
					Vector3 end		= m_Weapons[i].m_TargetB.position;
					
					Vector3 result = Quaternion.Euler(Vector3.up * 90f) * (end - start);
					result.y = 0;
					return result.normalized;
				}
			}
		}

		return Vector3.zero;
	}
	
	public void PackShoulderMountedRotations( int weaponIndex, IKBoneRotations rotations )
	{
		// Stored as Euler angles and restored by UnpackShoulderMountedRotations, so the two
		// methods pair up around the half's origin transform.
		rotations.m_UpperArmOrShoulderMounted = m_Weapons[weaponIndex].m_Origin.localRotation.eulerAngles;
	}
	
	public void UnpackShoulderMountedRotations( int weaponIndex, IKBoneRotations rotations )
	{
		m_Weapons[weaponIndex].m_Origin.localRotation = Quaternion.Euler(rotations.m_UpperArmOrShoulderMounted);
	}

	public WeaponData GetWeaponData( int weaponIndex )
	{
		// Returns null when the player interface or bot data is missing, for -1, or for an index
		// past the end of the weapon array.
		if( m_PlayerInterface && m_PlayerInterface.GetBotData() && weaponIndex != WEAPONINDEX_NONE && weaponIndex < m_PlayerInterface.GetBotData().m_WeaponData.Length )
			return m_PlayerInterface.GetBotData().m_WeaponData[weaponIndex];
		return null;
	}

	public void TransformStarted()
	{
		// Stops the same set of effects HandleWeaponChange stops, with stop effects played; body
		// effects are left running.
		StopVFX( ref m_VfxBeam );
		StopVFX( ref m_VfxOverheatCharge );
		StopVFX( ref m_VfxCooling );
		StopVFX( ref m_VfxMuzzleFlash );
		StopVFX( ref m_VfxMelee );
		StopVFX( ref m_VfxFullyCharged );

		StopVFXList( ref m_VfxBeamAdditional );
		StopVFXList( ref m_VfxOverheatChargeAdditional );
		StopVFXList( ref m_VfxCoolingAdditional );
		StopVFXList( ref m_VfxMuzzleFlashAdditional );
		StopVFXList( ref m_VfxMeleeAdditional );
		StopVFXList( ref m_VfxFullyChargedAdditional );
	}

	/// <summary>
	/// The base version returns null; MuzzleFlash uses this for beam targets.
	/// </summary>
	public virtual Transform GetCurrentTarget()
	{
		return null;
	}

}

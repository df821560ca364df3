/*
 * Drives a hangar display of one bot as two instantiated models, robot and vehicle, with only one
 * active at a time, plus up to two weapons parented to robot joints. Awake builds a two-entry data
 * array indexed by EUIBotState and a map from clip name to handler. Initialise instantiates both
 * prefabs, applies tints, sets up weapons and starts an idle or wounded pose. Each Update reads
 * the clip on layer 0 of the current model and calls its handler, which usually waits for the clip
 * to finish and then chains the next clip or swaps models. The public Play and transform calls
 * only start these sequences, and OnBotTransformed fires on each model swap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIBotNew : MonoBehaviour
{
	public const string c_RobotFanfareAnimName = "HangarRobotFanfare";
	public const string c_RobotIdle0AnimName = "HangarRobotIdle0";
	public const string c_RobotIdle1AnimName = "HangarRobotIdle1";
	public const string c_RobotToWoundedAnimName = "HangarRobotIdleToWounded";
	public const string c_RobotWoundedAnimName = "HangarRobotWounded";
	public const string c_RobotWoundedToIdleAnimName = "HangarRobotWoundedToIdle";
	public const string c_RobotTransformToVehicleAnimName = "HangarRobotR2V";
	public const string c_RobotTransformToBotAnimName = "HangarRobotV2R";
	public const string c_VehicleTransformToBotAnimName = "HangarVehicleV2R";
	public const string c_VehicleTransformToVehicleAnimName = "HangarVehicleR2V";
	public const string c_VehicleIdleAnimName = "HangarVehicleIdle0";
	/// <summary>
	/// These flags are set once a model's materials have been added to the material manager cache,
	/// so repeated ApplyTints calls do not cache them again.
	/// </summary>
	private bool m_bCachedBot				= false;
	private bool m_bCachedVehicle			= false;
	private MaterialManager m_materialManager;
	/// <summary>
	/// Null means no tint. ApplyTints adds overrides only when both colours are set.
	/// </summary>
	private Color? m_tintColorA;
	private Color? m_tintColorB;
	private WelreLia.Bot m_botUID;

	/// <summary>
	/// PlaySpeech formats this value into the speech event path.
	/// </summary>
	public WelreLia.Bot botUID
	{
		get{ return m_botUID; }
		set{ m_botUID = value; }
	}

	/// <summary>
	/// Holds per-form inspector settings plus the runtime instance and AnimationController that
	/// InstanceHangarPrefab stores here.
	/// </summary>
	[Serializable]
	public class UIBotData
	{
		public GameObject m_Prefab;
		public AnimationDataTable[] m_AnimTables;
		public AnimationData[] m_AnimList;
		public Vector3 m_CameraPos = new Vector3( 0, 1600, -2696 );
		public Vector3 m_CameraRot = new Vector3( 25, 0, 0 );
		public float m_CameraFOV = 60;
		public float m_CameraSmoothing = 4;
		public float m_CameraFOVSmoothing = 4;
		/// <summary>
		/// These are read only when isShop is true. The vehicle value applies when the instance
		/// name contains TransformationVehicle_Prefab.
		/// </summary>
		public float m_ShopBotScaleOverride = 1;
		public float m_ShopVehicleScaleOverride = 1;
		private GameObject m_GameObject;
		private AnimationController m_AnimationController;
		/// <summary>
		/// Awake sets this to Robot or Vehicle, and it becomes the AnimationController's object
		/// tag.
		/// </summary>
		private string m_AnimationControllerTag;

		public string GetAnimationControllerTag()
		{
			return m_AnimationControllerTag;
		}

		public void SetAnimationControllerTag( string _AnimationControllerTag )
		{
			m_AnimationControllerTag = _AnimationControllerTag;
		}

		public GameObject GetGameObject()
		{
			return m_GameObject;
		}

		public void SetGameObject( GameObject _GameObject )
		{
			m_GameObject = _GameObject;
		}

		public AnimationController GetAnimationController()
		{
			return m_AnimationController;
		}

		public void SetAnimationController( AnimationController _AnimationController )
		{
			m_AnimationController = _AnimationController;
		}
	}

	public UIBotData m_RobotData;
	public UIBotData m_VehicleData;
	/// <summary>
	/// There is one entry per weapon slot, supplying the attach joint, scale and animation tables.
	/// Every loop here assumes exactly two slots.
	/// </summary>
	public WeaponAttachmentInfo[] m_FanfareWeaponInfo = new WeaponAttachmentInfo[2];
	public bool m_WeaponAlwaysDrawn;
	/// <summary>
	/// When true, PlayWounded hides weapons even if m_WeaponAlwaysDrawn is set.
	/// </summary>
	public bool m_RemoveWeaponWhenWounded;
	public WeaponPrefabs m_WeaponPrefabs;
	public UnityEngine.GameObject m_RobotDamageVFXPrefab;
	private VisualEffect m_CurrentDamageVFX;

	/// <summary>
	/// Awake creates both entries, and InstantiateWeapon fills them. A slot with no joint or prefab
	/// keeps a null GameObject and handler.
	/// </summary>
	private WeaponObject[] m_Weapons = new WeaponObject[2];

	public enum EUIBotState
	{
		Robot,
		Vehicle
	}

	/// <summary>
	/// This is also the index into m_UIBotDataArray: Robot is 0 and Vehicle is 1, matching the
	/// array order built in Awake.
	/// </summary>
	public EUIBotState m_CurrentState;
	private UIBotData[] m_UIBotDataArray;
	private bool m_IsTransforming;
	/// <summary>
	/// Stays -1 until Initialise runs, and Update does nothing while it is -1.
	/// </summary>
	private int m_BotIndex;
	/// <summary>
	/// HandleIdle may start the extra idle once 10 seconds have passed since this time. GetIdleAnim
	/// sets it.
	/// </summary>
	private float m_LastIdleExtraTime;
	/// <summary>
	/// Stays null until the first Initialise that has a robot instance. Its null check decides
	/// whether weapons are built or only reset.
	/// </summary>
	private CachedWeaponAttachInfo m_CachedWeaponAttachInfo;
	/// <summary>
	/// Stays null if no weapon has a handler or the chosen handler has neither clip. PlayWeaponAnim
	/// ignores a null name.
	/// </summary>
	private string m_WeaponIdleAnim;

	private delegate void HandleAnim();
	/// <summary>
	/// Keys are clip names read back from layer 0. A null value means nothing needs doing for that
	/// clip, while a name with no key is logged as an error.
	/// </summary>
	private Dictionary< string, HandleAnim > m_AnimationHandlers = new Dictionary< string, HandleAnim >();

	public delegate void BotTransformed( EUIBotState state );
	/// <summary>
	/// Static, so every instance shares it. It is invoked after each model swap with the new state.
	/// </summary>
	public static BotTransformed OnBotTransformed;

	private UIBotData GetCurrentStateData()
	{
		return m_UIBotDataArray[ (int)m_CurrentState ];
	}

	private AnimationController GetCurrentStateAnimationController()
	{
		return m_UIBotDataArray[ (int)m_CurrentState ].GetAnimationController();
	}

	private GameObject GetCurrentStateObject()
	{
		return m_UIBotDataArray[ (int)m_CurrentState ].GetGameObject();
	}

	private Transform GetCurrentStateTransform()
	{
		return m_UIBotDataArray[ (int)m_CurrentState ].GetGameObject().transform;
	}

	public bool IsTransforming()
	{
		return m_IsTransforming;
	}

	/// <summary>
	/// Assumes Initialise has already created both instances.
	/// </summary>
	public void HideBot()
	{
		if( m_RobotData != null )
			m_RobotData.GetGameObject().SetActive(false);

		if( m_VehicleData != null )
			m_VehicleData.GetGameObject().SetActive(false);
	}

	/// <summary>
	/// Resolves each slot's attach joint and optional associated mesh on the robot model,
	/// instantiates the weapons, then picks the weapon idle clip and applies visibility.
	/// </summary>
	private void SetupWeaponAttachInfo()
	{
		// search for attachjoint in each weapon
		m_CachedWeaponAttachInfo = new CachedWeaponAttachInfo();

		// Joints are searched only on the robot model, so the vehicle never carries weapons.
		GameObject hangarGO = m_RobotData.GetGameObject();
		
		for( int weaponIdx = 0; weaponIdx < 2; ++weaponIdx )
		{
			AttachJointInfo attachInfo = WeaponAttachmentInfo.GetAttachJointInfo( m_FanfareWeaponInfo[ weaponIdx ].m_AttachJoint );
			if( !StringUtils.IsNullOrWhiteSpace( attachInfo.m_Joint ) )
			{
				m_CachedWeaponAttachInfo.m_AttachJoints[ weaponIdx ] = GameObjectExtensions.FindChildTransformByName( hangarGO, attachInfo.m_Joint, true );
			}
			if( !StringUtils.IsNullOrWhiteSpace( attachInfo.m_AssociatedMesh ) )
			{
				m_CachedWeaponAttachInfo.m_AssociatedMeshes[ weaponIdx ] = GameObjectExtensions.FindChildGameObjectByName( hangarGO, attachInfo.m_AssociatedMesh, true );
			}
		}

		InstantiateWeapon();

		// get idle anim
		for( int i = 0; i < 2; ++i )
		{
			// Only the first weapon with a handler decides the clip, preferring HangarIdle over
			// Idle. The break stops there even if that handler has neither clip.
			if( m_Weapons[i].m_AnimHandler != null )
			{
				if( m_Weapons[i].m_AnimHandler.HasAnim("HangarIdle") )
					m_WeaponIdleAnim = "HangarIdle";
				else if( m_Weapons[i].m_AnimHandler.HasAnim( "Idle" ) )
					m_WeaponIdleAnim = "Idle";
				break;
			}
		}

		// This runs after instantiation so new weapons start hidden or shown according to
		// m_WeaponAlwaysDrawn.
		SetWeaponVisibility( m_WeaponAlwaysDrawn );
		PlayWeaponAnim( m_WeaponIdleAnim );
	}

	/// <summary>
	/// Shows or hides each instantiated weapon. When weapons are always drawn, the slot's
	/// associated body mesh gets the opposite state, so the two swap visibility.
	/// </summary>
	private void SetWeaponVisibility( bool a_bVisible )
	{
		for( int weaponIdx = 0; weaponIdx < 2; ++weaponIdx )
		{
			if( m_Weapons[weaponIdx].m_GameObject != null )
			{
				GameObjectExtensions.SetRenderState( m_Weapons[weaponIdx].m_GameObject, a_bVisible );
				if( m_WeaponAlwaysDrawn && m_CachedWeaponAttachInfo.m_AssociatedMeshes[ weaponIdx ] )
				{
					GameObjectExtensions.SetRenderState( m_CachedWeaponAttachInfo.m_AssociatedMeshes[ weaponIdx ], !a_bVisible );
				}
			}
		}
	}

	/// <summary>
	/// A slot gets a weapon only when its attach joint was found and m_WeaponPrefabs has a prefab
	/// for that index.
	/// </summary>
	private void InstantiateWeapon()
	{
		for( int weaponIdx = 0; weaponIdx < 2; ++weaponIdx )
		{
			GameObject WeaponPrefab = m_WeaponPrefabs[ weaponIdx ];
			if( m_CachedWeaponAttachInfo.m_AttachJoints[ weaponIdx ] != null && WeaponPrefab != null )
			{
				m_Weapons[weaponIdx].m_GameObject = (Instantiate(WeaponPrefab)) as GameObject;
				if( m_Weapons[weaponIdx].m_GameObject )
				{
					m_Weapons[weaponIdx].m_GameObject.transform.parent = m_CachedWeaponAttachInfo.m_AttachJoints[ weaponIdx ];
					m_Weapons[weaponIdx].m_GameObject.transform.localPosition = Vector3.zero;
					m_Weapons[weaponIdx].m_GameObject.transform.localRotation = Quaternion.identity;
					Vector3 localS = m_Weapons[weaponIdx].m_GameObject.transform.localScale;
					localS.x /= Mathf.Abs( localS.x );	// normalise the scale to +1 or -1
					localS.y /= Mathf.Abs( localS.y );
					localS.z /= Mathf.Abs( localS.z );
					// Only the sign of each axis survives, then m_Scale is applied. For example, a
					// prefab scale of (-2, 0.5, 1) with m_Scale 3 becomes (-3, 3, 3).
					m_Weapons[weaponIdx].m_GameObject.transform.localScale = localS * m_FanfareWeaponInfo[ weaponIdx ].m_Scale;

					// Reuses the prefab's own handler or adds one, then initialises it with this
					// slot's tables and the shared joint info.
					m_Weapons[weaponIdx].m_AnimHandler = m_Weapons[weaponIdx].m_GameObject.GetComponent< WeaponAnimHandler >();
					if( m_Weapons[weaponIdx].m_AnimHandler == null )
					{
						m_Weapons[weaponIdx].m_AnimHandler = m_Weapons[weaponIdx].m_GameObject.AddComponent< WeaponAnimHandler >();
					}

					m_Weapons[weaponIdx].m_AnimHandler.InitForHangar( m_FanfareWeaponInfo[ weaponIdx ].m_WeaponAnimTables, m_FanfareWeaponInfo[ weaponIdx ].m_WeaponAnimList, m_CachedWeaponAttachInfo );

					// cache the renderers on a weapon structure data for easy SetActive on/off
					m_Weapons[weaponIdx].m_RendererList = m_Weapons[weaponIdx].m_GameObject.GetComponentsInChildren< Renderer >(true);

					// Puts every child of the weapon on the robot's layer.
					GameObjectExtensions.SetLayerRecursive( m_Weapons[weaponIdx].m_GameObject, m_RobotData.GetGameObject().layer );

					// Needs m_materialManager to exist already. Initialise calls ApplyTints, which
					// creates it, before SetupWeaponAttachInfo.
					m_materialManager.AddMaterialsToCache(m_Weapons[weaponIdx].m_GameObject.transform, MaterialManager.Type.Weapon);
				}
			}
		}

		m_materialManager.Refresh();
	}

	/// <summary>
	/// Plays the named clip on every weapon that has a handler. A null or blank name does nothing.
	/// </summary>
	private void PlayWeaponAnim( string a_animName )
	{
		if( StringUtils.IsNullOrWhiteSpace( a_animName ) )
			return;

		for( int weaponIdx = 0; weaponIdx < 2; ++weaponIdx )
		{
			if( m_Weapons[weaponIdx].m_AnimHandler != null )
			{
				m_Weapons[weaponIdx].m_AnimHandler.PlayAnim( a_animName, -1 );
			}
		}
	}

	void Awake()
	{
		// The order must match the EUIBotState values, because the state is cast to an index.
		m_UIBotDataArray = new UIBotData[2] {	m_RobotData,
														m_VehicleData };

		m_RobotData.SetAnimationControllerTag( "Robot" );
		m_VehicleData.SetAnimationControllerTag( "Vehicle" );

		RegisterAnimationHandlers();

		// Marks the component as uninitialised so Update returns early until Initialise runs.
		m_BotIndex = -1;
		m_LastIdleExtraTime = Time.time;

		// Both slots must exist before SetupWeaponAttachInfo writes into them.
		m_Weapons[0]= new WeaponObject();
		m_Weapons[1]= new WeaponObject();
	}

	/// <summary>
	/// Stores both colours and applies them at once. Initialise calls ApplyTints again, so colours
	/// set earlier still reach newly created models.
	/// </summary>
	public void SetTint(Color a, Color b)
	{
		m_tintColorA = a;
		m_tintColorB = b;

		ApplyTints();
	}

	public void RemoveTint()
	{
		m_tintColorA = null;
		m_tintColorB = null;
		
		ApplyTints();
	}

	/// <summary>
	/// Creates the MaterialManager on first use. With both colours set, it caches each model's
	/// materials once and removes then re-adds the three named overrides with the current colours.
	/// Otherwise it removes all three. In both cases it finishes with the manager's Update.
	/// </summary>
	void ApplyTints()
	{
		if(m_materialManager == null)
		{
			m_materialManager = gameObject.AddComponent< MaterialManager >();
			m_materialManager.SetIsInHangar(true);
		}

		if(m_tintColorA != null && m_tintColorB != null)
		{
			ModuleEffect.VFXCategory.WeaponData outWeaponData = new ModuleEffect.VFXCategory.WeaponData();

			outWeaponData.m_WeaponIndex = -1;
			outWeaponData.m_WeaponTag = null;
			outWeaponData.m_WeaponType = ModuleEffect.WeaponType.All;

			if(!m_bCachedBot)
			{
				m_materialManager.AddMaterialsToCache(m_RobotData.GetGameObject().transform, MaterialManager.Type.Bot);
				m_bCachedBot = true;
			}
			m_materialManager.RemoveTintOverride("skin_bot");
			m_materialManager.AddTintOverride("skin_bot", MaterialManager.Type.Bot, 1, m_tintColorA.GetValueOrDefault(), m_tintColorB.GetValueOrDefault(), outWeaponData, null);

			if(!m_bCachedVehicle)
			{
				m_materialManager.AddMaterialsToCache(m_VehicleData.GetGameObject().transform, MaterialManager.Type.TransformVehicle);
				m_bCachedVehicle = true;
			}
			m_materialManager.RemoveTintOverride("skin_vehicle");
			m_materialManager.AddTintOverride("skin_vehicle", MaterialManager.Type.TransformVehicle, 1, m_tintColorA.GetValueOrDefault(), m_tintColorB.GetValueOrDefault(), outWeaponData, null);

			// No caching step is needed here, because InstantiateWeapon adds weapon materials to
			// the cache.
			m_materialManager.RemoveTintOverride("skin_weapon");
			m_materialManager.AddTintOverride("skin_weapon", MaterialManager.Type.Weapon, 1, m_tintColorA.GetValueOrDefault(), m_tintColorB.GetValueOrDefault(), outWeaponData, null);
		}
		else
		{
			if(m_materialManager != null)
			{
				m_materialManager.RemoveTintOverride("skin_bot");
				m_materialManager.RemoveTintOverride("skin_vehicle");
				m_materialManager.RemoveTintOverride("skin_weapon");
			}
		}

		if(m_materialManager != null)
		{
			m_materialManager.Update();
		}
	}

	/// <summary>
	/// Instantiates a form's prefab under this object and adds an AnimationController initialised
	/// from the form's tables. It stores both in the data and leaves the instance inactive. It
	/// returns false, changing nothing, when no prefab is set.
	/// </summary>
	private bool InstanceHangarPrefab( UIBotData a_UIBotData, bool isShop )
	{
		if( a_UIBotData.m_Prefab == null )
		{
			return false;
		}

		GameObject gameObject = (Instantiate(a_UIBotData.m_Prefab)) as GameObject;

		AnimationController animController = gameObject.AddComponent< AnimationController >();
		animController.m_AnimationTables = a_UIBotData.m_AnimTables;
		animController.m_AnimationList = a_UIBotData.m_AnimList;
		animController.m_ObjectTag = a_UIBotData.GetAnimationControllerTag();
		animController.Init( gameObject, false );

		// Both forms sit at this object's origin with unit scale, so they occupy the same spot.
		gameObject.transform.parent = base.gameObject.transform;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = Vector3.one;

		if(isShop)
		{
			float _ScaleOverride = a_UIBotData.m_ShopBotScaleOverride;
			// Both forms share one data type, so the instance name selects the vehicle scale. For
			// example, a TransformationVehicle_Prefab instance with m_ShopVehicleScaleOverride 0.8
			// ends with scale (0.8, 0.8, 0.8).
			if(gameObject.name.Contains("TransformationVehicle_Prefab"))
			{
				_ScaleOverride = a_UIBotData.m_ShopVehicleScaleOverride;
			}
			gameObject.transform.localScale = new Vector3(_ScaleOverride, _ScaleOverride, _ScaleOverride);
		}

		a_UIBotData.SetGameObject( gameObject );
		a_UIBotData.SetAnimationController( animController );
		// Initialise or a transform handler activates the right form later.
		gameObject.SetActive(false);

		return true;
	}

	/// <summary>
	/// Stops any running damage effect first, so at most one is tracked. A new one starts on this
	/// object only when should is true and a prefab is set.
	/// </summary>
	private void HandleDamageVFX( bool should )
	{
		if(m_CurrentDamageVFX != null)
		{
			m_CurrentDamageVFX.Stop(true, false);
			m_CurrentDamageVFX = null;
		}

		if(should && m_RobotDamageVFXPrefab != null)
		{
			m_CurrentDamageVFX = VisualEffect.Play(
					m_RobotDamageVFXPrefab, this.gameObject, null, 0);
		}
	}

	/// <summary>
	/// Prefabs are instantiated only on the first call. Later calls reuse the instances and just
	/// reset form, weapons, pose and damage effect.
	/// </summary>
	public void Initialise( int botIndex, bool wounded, bool isShop )
	{
		m_BotIndex = botIndex;

		if( m_RobotData.GetGameObject() == null )
		{
			InstanceHangarPrefab( m_RobotData, isShop );
		}

		if( m_VehicleData.GetGameObject() == null )
		{
			InstanceHangarPrefab( m_VehicleData, isShop );
		}

		// Must run after instantiation so both models exist to be cached, and so the material
		// manager exists before weapons are created.
		ApplyTints();

		// If the robot prefab was missing, none of the setup below runs, yet m_BotIndex is already
		// set.
		if( m_RobotData.GetGameObject() != null )
		{
			m_CurrentState = EUIBotState.Robot;
			m_RobotData.GetGameObject().SetActive(true);
			m_VehicleData.GetGameObject().SetActive(false);

			if( m_CachedWeaponAttachInfo == null )
			{
				SetupWeaponAttachInfo();
			}
			else
			{
				SetWeaponVisibility( m_WeaponAlwaysDrawn );
				PlayWeaponAnim( m_WeaponIdleAnim );
			}

			if( wounded )
			{
				ForcePlayAnim( c_RobotWoundedAnimName, 0 );
			}
			else
			{
				ForcePlayAnim( GetIdleAnim(), 0 );
			}

			HandleDamageVFX( wounded );
		}
	}

	/// <summary>
	/// Every clip Update can see needs a key here. Dictionary.Add throws on a duplicate key, so
	/// this must run only once, from Awake.
	/// </summary>
	private void RegisterAnimationHandlers()
	{
		m_AnimationHandlers.Add( c_RobotFanfareAnimName,		HandleFanfare );
		m_AnimationHandlers.Add( c_RobotIdle0AnimName,			HandleIdle );
		m_AnimationHandlers.Add( c_RobotIdle1AnimName,			HandleSinglePlayAnim );
		m_AnimationHandlers.Add( c_RobotWoundedToIdleAnimName,	HandleWoundedToIdle );
		m_AnimationHandlers.Add( c_RobotWoundedAnimName,		null );
		m_AnimationHandlers.Add( c_RobotTransformToVehicleAnimName, HandleTransformToVehicle );
		m_AnimationHandlers.Add( c_RobotTransformToBotAnimName, HandleTransformEnd );
		m_AnimationHandlers.Add( c_VehicleIdleAnimName,				null );
		m_AnimationHandlers.Add( c_VehicleTransformToVehicleAnimName,	HandleTransformEnd );
		m_AnimationHandlers.Add( c_VehicleTransformToBotAnimName, HandleTransformToBot );
		// While this clip plays, weapons are hidden again every frame.
		m_AnimationHandlers.Add( "Generic_LoadingScreenIdle", HandleLoadingAnim );
	}

	/// <summary>
	/// Handlers depend on this per-frame polling to notice finished clips and chain the next step.
	/// </summary>
	void Update()
	{
		if( m_BotIndex == -1 )
		{
			// not initialised
			return;
		}

		string anim;
		AnimationController ac = GetCurrentStateAnimationController();
		// There is nothing to dispatch when no clip is playing on layer 0.
		if( !ac.GetAnimPlayingOnLayer( 0, out anim ) )
		{
			return;	// anim finished
		}

		if( m_AnimationHandlers.ContainsKey( anim ) )
		{
			if( m_AnimationHandlers[ anim ] != null )
			{
				m_AnimationHandlers[ anim ]();
			}
		}
		else
		{
			Logging.Logger.Error( GameLog.PLAYER, "Missing hangar animation handler for " + anim );
		}
	}

	/// <summary>
	/// Both PlayAnim and ForcePlayAnim act on whichever form is current, with a default blend of
	/// -1.
	/// </summary>
	public void PlayAnim( string animName, float blend=-1 )
	{
		AnimationController ac = GetCurrentStateAnimationController();

		ac.PlayAnim( animName, blend );
	}

	public void ForcePlayAnim( string animName, float blend=-1 )
	{
		AnimationController ac = GetCurrentStateAnimationController();

		ac.ForcePlayAnim( animName, blend );
	}

	/// <summary>
	/// Every return to idle goes through here, so each one restarts the extra-idle timer. For
	/// example, at time 100 with a roll of 4, HandleIdle can fire after time 114.
	/// </summary>
	private string GetIdleAnim()
	{
		// 0-10 second delay plus the 10 second delay checked in HandleIdle = 10-20 seconds between idles
		m_LastIdleExtraTime = Time.time + UnityEngine.Random.Range( 0.0f, 10.0f );
		
		return m_CurrentState == EUIBotState.Robot ? c_RobotIdle0AnimName : c_VehicleIdleAnimName;
	}

	private void HandleIdle()
	{
		// The vehicle idle never gets an extra. Once Idle1 plays, HandleSinglePlayAnim returns to
		// idle through GetIdleAnim, which resets the timer.
		if( m_CurrentState == EUIBotState.Robot && Time.time - m_LastIdleExtraTime > 10.0f )
		{
			ForcePlayAnim( c_RobotIdle1AnimName, -1 );
			PlayWeaponAnim( "HangarIdleExtra1" );
		}
	}

	/// <summary>
	/// Waits for a one-shot clip to end, then returns to idle and restores weapon visibility and
	/// the weapon idle clip.
	/// </summary>
	private void HandleSinglePlayAnim()
	{
		AnimationController ac = GetCurrentStateAnimationController();

		if( ac.IsAnimFinishedOnLayer(0) )
		{
			ac.ForcePlayAnim( GetIdleAnim(), -1 );

			SetWeaponVisibility( m_WeaponAlwaysDrawn );
			PlayWeaponAnim( m_WeaponIdleAnim );
		}
	}

	/// <summary>
	/// Only starts the first clip. The R2V and V2R handlers swap models when it ends, and
	/// HandleTransformEnd clears m_IsTransforming after the second clip. The vehicle branch plays
	/// no weapon clip.
	/// </summary>
	public void InitiateTransform()
	{
		if( m_CurrentState == EUIBotState.Robot )
		{
			m_RobotData.GetAnimationController().ForcePlayAnim( c_RobotTransformToVehicleAnimName, -1 );
			SetWeaponVisibility( m_WeaponAlwaysDrawn );
			PlayWeaponAnim( "HangarR2V" );
		}
		else
		{
			// vehicle/dice to robot
			m_VehicleData.GetAnimationController().ForcePlayAnim( c_VehicleTransformToBotAnimName, -1 );
		}

		m_IsTransforming = true;
	}

	private void HandleTransformEnd()
	{
		AnimationController ac = GetCurrentStateAnimationController();

		if( ac.IsAnimFinishedOnLayer(0) )
		{
			ac.ForcePlayAnim( GetIdleAnim(), -1 );
			PlayWeaponAnim( m_WeaponIdleAnim );
			m_IsTransforming = false;
		}
	}

	/// <summary>
	/// When the robot's R2V clip ends, the robot is hidden and the state switches, so the next
	/// Update polls the vehicle controller. The vehicle's R2V clip then reaches HandleTransformEnd.
	/// </summary>
	private void HandleTransformToVehicle()
	{
		AnimationController ac = GetCurrentStateAnimationController();

		if( ac.IsAnimFinishedOnLayer(0) )
		{
			m_RobotData.GetGameObject().SetActive(false);
			m_CurrentState = EUIBotState.Vehicle;
			m_VehicleData.GetGameObject().SetActive(true);
			m_VehicleData.GetAnimationController().ForcePlayAnim( c_VehicleTransformToVehicleAnimName, 0 );

			if(OnBotTransformed != null)
				OnBotTransformed(m_CurrentState);
		}
	}

	/// <summary>
	/// Mirrors HandleTransformToVehicle. The robot's V2R clip then reaches HandleTransformEnd, and
	/// weapons replay their V2R clip.
	/// </summary>
	private void HandleTransformToBot()
	{
		AnimationController ac = GetCurrentStateAnimationController();

		if( ac.IsAnimFinishedOnLayer(0) )
		{
			m_VehicleData.GetGameObject().SetActive(false);
			m_CurrentState = EUIBotState.Robot;
			m_RobotData.GetGameObject().SetActive(true);
			m_RobotData.GetAnimationController().ForcePlayAnim( c_RobotTransformToBotAnimName, 0 );
			SetWeaponVisibility( m_WeaponAlwaysDrawn );
			PlayWeaponAnim( "HangarV2R" );

			if(OnBotTransformed != null)
				OnBotTransformed(m_CurrentState);
		}
	}


	/// <summary>
	/// Jumps to robot form without any transform clip and does not raise OnBotTransformed. Idle0 is
	/// played directly, so the extra-idle timer keeps its previous value.
	/// </summary>
	public void ForceRobotForm(bool wounded)
	{
		m_VehicleData.GetGameObject().SetActive( false );
		m_CurrentState = EUIBotState.Robot;
		m_RobotData.GetGameObject().SetActive( true );
		if( wounded )
		{
			m_RobotData.GetAnimationController().ForcePlayAnim( c_RobotWoundedAnimName, 0 );
		}
		else
		{
			m_RobotData.GetAnimationController().ForcePlayAnim( c_RobotIdle0AnimName, 0.5f );
		}

		HandleDamageVFX( wounded );

		SetWeaponVisibility( m_WeaponAlwaysDrawn );
		PlayWeaponAnim(m_WeaponIdleAnim);
		m_IsTransforming = false;
	}

	/// <summary>
	/// After the fanfare, returns to idle with a 0.5 blend and puts weapons back to the
	/// always-drawn setting.
	/// </summary>
	private void HandleFanfare()
	{
		AnimationController ac = GetCurrentStateAnimationController();

		if( ac.IsAnimFinishedOnLayer(0) )
		{
			ForcePlayAnim( GetIdleAnim(), 0.5f );

			SetWeaponVisibility( m_WeaponAlwaysDrawn );
			PlayWeaponAnim( m_WeaponIdleAnim );
		}
	}

	private void HandleLoadingAnim()
	{
		SetWeaponVisibility( false );
	}

	/// <summary>
	/// Weapons are forced visible for the fanfare, and HandleFanfare restores them when it ends.
	/// </summary>
	public void PlayFanfareNoSpeech()
	{
		SetWeaponVisibility( true );
		ForcePlayAnim( c_RobotFanfareAnimName, -1 );
		PlayWeaponAnim( "Fanfare" );
	}

	public void PlayFanfare()
	{
		PlayFanfareNoSpeech();
		PlaySpeech( "Fanfare" );
	}

	/// <summary>
	/// Runs the same sequence as the fanfare, with a different speech reason.
	/// </summary>
	public void PlayPurchaseConfirmed()
	{
		SetWeaponVisibility( true );
		ForcePlayAnim( c_RobotFanfareAnimName, -1 );
		PlayWeaponAnim( "Fanfare" );
		PlaySpeech( "Purchase" );
	}

	/// <summary>
	/// Posts an audio event built from a faction code, the bot ID and the reason, for example
	/// Speech/BotRadio/AB/&lt;bot&gt;/Repair. The event is dropped while the tutorial is incomplete
	/// and for any faction other than the two mapped ones.
	/// </summary>
	private void PlaySpeech (string reason)
	{
		if (!BotRadio.IsTutorialComplete())
		{
			Logging.Logger.Info(GameLog.AUDIO, "Dropping bot speech " + reason + " as tutorial is in progress" );
			return;
		}

		string faction;
		Faction clientFaction = IGameUI.GetFactionClient(null);
		switch (clientFaction)
		{
			case Faction.AUTOBOT:
				faction = "AB";
				break;
			case Faction.DECEPTICON:
				faction = "DC";
				break;
			default:
				Logging.Logger.Error(GameLog.AUDIO, "Attempted to play hangar speech \"" + reason + "\" but faction is " + clientFaction );
				return;
		}

		AudioManager.PostEvent( "Speech/BotRadio/" + faction + "/" + botUID + "/" + reason, gameObject );
	}

	/// <summary>
	/// Forces robot form with the wounded clip and damage effect. Weapons stay visible only when
	/// m_WeaponAlwaysDrawn is true and m_RemoveWeaponWhenWounded is false.
	/// </summary>
	public void PlayWounded()
	{
		m_VehicleData.GetGameObject().SetActive(false);
		m_CurrentState = EUIBotState.Robot;
		m_RobotData.GetGameObject().SetActive(true);
		ForcePlayAnim( c_RobotWoundedAnimName, 0 );
		
		HandleDamageVFX( true );

		bool finalWeaponDraw = false;
		if( m_WeaponAlwaysDrawn && !m_RemoveWeaponWhenWounded )
		{
			finalWeaponDraw = true;
		}
		SetWeaponVisibility( finalWeaponDraw );
		PlayWeaponAnim( "HangarWounded" );
		m_IsTransforming = false;
	}

	/// <summary>
	/// Update routes this clip to HandleWoundedToIdle, which returns to idle when it ends. The
	/// damage effect stops immediately.
	/// </summary>
	public void PlayWoundedToIdle()
	{
		ForcePlayAnim( c_RobotWoundedToIdleAnimName, -1 );

		HandleDamageVFX( false );

		SetWeaponVisibility( m_WeaponAlwaysDrawn );
		PlayWeaponAnim( "HangarWoundedToIdle" );
		m_IsTransforming = false;
		PlaySpeech( "Repair" );
	}

	private void HandleWoundedToIdle()
	{
		AnimationController ac = GetCurrentStateAnimationController();

		if( ac.IsAnimFinishedOnLayer(0) )
		{
			ac.ForcePlayAnim( GetIdleAnim(), -1 );
			PlayWeaponAnim( m_WeaponIdleAnim );
			m_IsTransforming = false;
		}
	}

	/// <summary>
	/// Plays speech only, with no animation change.
	/// </summary>
	public void PlayDeploy()
	{
		PlaySpeech( "Deploy" );
	}

	public void PlayEquipPowerCore()
	{
		PlaySpeech( "Upgrade" );
	}
}

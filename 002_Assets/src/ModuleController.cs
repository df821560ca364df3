/*
 * Runs the client side of module effects on one networked object. Server RPCs add effects, fire
 * triggers, launch projectiles, set the attacker, faction and debug level, and request
 * destruction. The trigger RPCs scan the shared m_Effects list and pass each matching state to
 * ProcessEffect. The area variants forward the same call to the ModuleController on each object in
 * m_AssociatedAreas. _LateUpdate advances the VFX and tracer lists every frame. After
 * RequestDestroy, _Update waits until HasVFXRemaining is false and then asks the server to destroy
 * the object.
 */
using Logging;
using UnityEngine;
using System.Collections.Generic;
using NetworkView = uLink.NetworkView;

public partial class ModuleController : MonoBehaviour
{
	/// <summary>
	/// Starts as UNKNOWN and is replaced in _Start only when the owning network user has a client
	/// state with a character.
	/// </summary>
	Faction m_Faction = Faction.UNKNOWN;
	// Client version of this script on the local machine.
	ModuleController m_ClientModuleController = null;

	List<ForDurationVFX>	m_ForDurationVFXList = new List<ForDurationVFX>();//for things that last the duration of the effect
	/// <summary>
	/// Pending animation-event VFX, drained each frame by HandlePendingAnimationEventVFX in
	/// _LateUpdate.
	/// </summary>
	List<AnimationEventVFX> m_AnimationEventVFXList = new List<AnimationEventVFX>();
	/// <summary>
	/// Re-oriented each frame by UpdateOrientList; RemoveEffect drops a removed effect's entries
	/// through RemoveFromOrientList.
	/// </summary>
	List<OrientVFX>         m_OrientVFXList = new List<OrientVFX>();
	/// <summary>
	/// Stopped and cleared in _OnDestroy, and pruned by CleanUpOneShotVFXList whenever an effect is
	/// removed.
	/// </summary>
	List<OneShotVFX>        m_OneShotVFXList = new List<OneShotVFX>();
	/// <summary>
	/// Pruned by CleanUpSpawnedEntities on every effect removal.
	/// </summary>
	List<SpawnedEntity>		m_SpawnedEntities = new List<SpawnedEntity>();
	PlayerControlProxy		m_PlayerControlProxy = null;
	/// <summary>
	/// Cached from this object in _Start; it stays null if the component is absent.
	/// </summary>
	PlayerControl			m_PlayerControl = null;
	/// <summary>
	/// When this is non-null, RequestDestroy only logs an error and does not start the delayed
	/// destroy.
	/// </summary>
	WeaponControl			m_WeaponControl = null;
	/// <summary>
	/// Consumed each frame by HandlePendingWeaponVFXData; RemoveWeaponVFXModification undoes an
	/// effect's entry, except on areas.
	/// </summary>
	List<WeaponVFXData>		m_WeaponVFXData = new List<WeaponVFXData>();
	/// <summary>
	/// Advanced by UpdateTracers at the end of each _LateUpdate, and cleared per effect by
	/// RemoveTracers.
	/// </summary>
	List<TracerVFXData>		m_TracerVFXData = new List<TracerVFXData>();
	/// <summary>
	/// Set only by RequestDestroy; while it is true, _Update polls HasVFXRemaining before asking
	/// the server to destroy the object.
	/// </summary>
	bool					m_WaitingToDestroy = false;

	/// <summary>
	/// Maps each effect modifier kind to the delegate that handles it, so there is at most one
	/// handler per modifier.
	/// </summary>
	Dictionary<ModuleEffect.EffectModifierCategory.Modifier, HandleModifier> m_EffectModifierHandlers = new Dictionary<ModuleEffect.EffectModifierCategory.Modifier, HandleModifier>();

	/// <summary>
	/// Set to true whenever InitiateEffect or RemoveEffect runs, so readers can tell that the
	/// effect set has changed.
	/// </summary>
	private bool m_EffectsChanged;

	private CombatEffect m_CombatEffect;

	public HealthComponent m_HealthComponent;

	/// <summary>
	/// Its debug drawing is switched by SetDebugLevelRPC and is on only at the Detailed level.
	/// </summary>
	private MultiPointRaycast m_MultiPointRaycast = null;

	/// <summary>
	/// Active effect states on this object. The trigger RPCs walk this list with foreach, so adding
	/// to it or removing from it during ProcessEffect would make the enumerator throw
	/// InvalidOperationException.
	/// </summary>
	List<ModuleEffectState> m_Effects = new List<ModuleEffectState>();

	Object m_EffectRemoveListLock = new Object();

	/// <summary>
	/// Maintained through the AddImmunityTagRPC, RemoveImmunityTagRPC and RemoveAllImmunityTagsRPC
	/// wrappers.
	/// </summary>
	List<string> m_ImmunityTags = new List<string>();

	/// <summary>
	/// True on an area object; RemoveEffect then skips restoring material, shader, tint and weapon
	/// VFX.
	/// </summary>
	bool m_IsArea = false;
	Faction m_AreaFaction = Faction.UNKNOWN;
	GameObject m_AreaSource = null;

	List<GameObject> m_AreaTargetList = null;

	/// <summary>
	/// RemoveEffect forwards removal of Target-affector effects to this controller when both the
	/// object and its controller are set.
	/// </summary>
	public GameObject m_Target;
	public ModuleController m_TargetModuleController;
	public uLink.NetworkViewID m_BackupTargetViewID;
	public bool m_WaitingForBackupTargetRestore = false;
	/// <summary>
	/// Written by SetAttackerRPC, together with m_AttackerModuleController; both become null when
	/// the attacker view cannot be found.
	/// </summary>
	public GameObject m_Attacker;
	public ModuleController m_AttackerModuleController;

	/// <summary>
	/// Gates the Logger output through DebugMediumOrHigher and DebugDetailed; the server sets it
	/// via SetDebugLevelRPC.
	/// </summary>
	public DebugLevel m_DebugLevel = DebugLevel.None;
	
	ProxyHUDComponent m_ProxyHUDComponent = null;

	/// <summary>
	/// Caches sibling components and, when a local network user exists, takes the faction from its
	/// character and finds the ModuleController in its children.
	/// </summary>
	private void _Start()
	{
		NetworkUserSingleton networkUserSingleton = null;

		// The registry lookup throws InvalidOperationException before a network user is
		// registered; catching it lets start-up continue with a null singleton.
		try
		{
			networkUserSingleton = RegistrySingleton<NetworkUserSingleton>.instance;
		}
		catch (System.InvalidOperationException)
		{
			//we don't have a network user yet, no need to fire an error messgae
		}

		m_PlayerControlProxy = GetComponent<PlayerControlProxy>();
		m_PlayerControl = GetComponent<PlayerControl>();
		m_WeaponControl = GetComponent<WeaponControl>();
		
		// Unity's implicit bool is false for both null and destroyed objects, so each missing link
		// in the chain just skips the rest.
		if (networkUserSingleton)
		{
			NetworkUserClient networkUserClient = networkUserSingleton.OwnerNetworkUser;

			if (networkUserClient)
			{
				NetworkUserClientState networkUserClientState = networkUserClient.GetComponentInChildren<NetworkUserClientState>();

				if (networkUserClientState)
				{
					m_Faction = networkUserClientState.Character.faction;
				}

				// Searched under the owner's network user, so it can belong to a different object
				// than this one.
				m_ClientModuleController = networkUserClient.GetComponentInChildren<ModuleController>();
			}
		}
	}
	
	// Update is called once per frame
	void _Update()
	{
		// HasVFXRemaining lets effects finish visibly before the server is asked to remove the
		// object; the request is sent from every frame in which the condition holds.
		if (m_WaitingToDestroy && !HasVFXRemaining())
		{
			NetworkView networkView = NetworkView.Get(this);

			networkView.RPC("DestroyNowRPC", uLink.RPCMode.Server); 
		}

	}

	/// <summary>
	/// Runs the orientation update first, then drains the pending for-duration, animation-event and
	/// weapon VFX queues, and advances tracers last.
	/// </summary>
	private void _LateUpdate()
	{
		UpdateOrientList();
		HandlePendingForDurationVFX();
		HandlePendingAnimationEventVFX();
		HandlePendingWeaponVFXData();

		UpdateTracers();
	}

	private void _FixedUpdate()
	{

	}

	/// <summary>
	/// Stops the active for-duration and one-shot VFX, then empties both lists so that no later
	/// call touches stopped effects.
	/// </summary>
	private void _OnDestroy()
	{
		for (int x = 0; x < m_ForDurationVFXList.Count; ++x)
		{
			if (VisualEffect.IsActive(m_ForDurationVFXList[x].m_VFX))
			{
				// The radius flag decides the argument passed to Stop: false for radius VFX, true
				// for all others.
				if (m_ForDurationVFXList[x].m_RadiusVFX == true)
				{
					m_ForDurationVFXList[x].m_VFX.Stop(false);
				}
				else
				{
					m_ForDurationVFXList[x].m_VFX.Stop(true);
				}
			}
		}

		m_ForDurationVFXList.Clear();

		for (int x = 0; x < m_OneShotVFXList.Count; ++x)
		{
			if (VisualEffect.IsActive(m_OneShotVFXList[x].m_VFX))
			{
				m_OneShotVFXList[x].m_VFX.Stop(true);
			}
		}

		m_OneShotVFXList.Clear();
	}

	/// <summary>
	/// Plays the module's audio first, then unpacks the message into AddModuleEffects. The fixed
	/// false and null arguments fill two parameters that the network message does not carry.
	/// </summary>
	[RPC]
	public void AddModuleEffectsRPC(AddModuleEffectData message)
	{
		PlayAudio(message.m_ModuleUid);
		
		AddModuleEffects(
			message.m_ModuleUid, 
			message.m_SourceNetworkViewID, 
			message.m_BotID, 
			message.m_WeaponIndex, 
			message.m_SpecialIndex, 
			message.m_SpecialAttack, 
			message.m_ChargeFactor, 
			message.m_ImpactPosition, 
			message.m_UseImpactPosition, 
			message.m_CriticalMultiplier, 
			message.m_RandomSeed,
			false, 
			null, 
			message.m_AreaPositions);
	}

	/// <summary>
	/// Thin network entry point; the tag logic lives in AddImmunityTag.
	/// </summary>
	[RPC]
	public	void AddImmunityTagRPC(string immunityTag)
	{
		AddImmunityTag(immunityTag);
	}

	[RPC]
	public	void RemoveImmunityTagRPC(string immunityTag)
	{
		RemoveImmunityTag(immunityTag);
	}

	[RPC]
	public	void RemoveAllImmunityTagsRPC()
	{
		RemoveAllImmunityTags();
	}

	/// <summary>
	/// An effect fires only when trigger type, module guid, group index and internal index all
	/// match. If several states match, each one is processed in list order.
	/// </summary>
	[RPC]
	public void TriggerRPC(ModuleEffect.TriggerType triggerType, int moduleGuid, int index, int internalIndex)
	{
		foreach (ModuleEffectState effect in m_Effects)
		{
			if (effect.m_Effect.m_Trigger == triggerType && effect.m_ModuleGuid == moduleGuid && effect.m_InternalGroupIndex == index && effect.m_InternalIndex == internalIndex)
			{
				if (DebugMediumOrHigher())
				{
					// The ViewID appears in the log only when the object has a network view.
					if (NetworkView.Get(this.gameObject) != null)
					{
						Logger.Info(GameLog.MODULES, "ModuleControllerClient Trigger: " + ((WelreLia.Ability_Effects)effect.m_ModuleGuid).ToString()
														+ "(0x" + effect.m_ModuleGuid.ToString("X") + "). ViewID: " + NetworkView.Get(this.gameObject).viewID.ToString()
														+ " GameObject: " + this.gameObject.ToString() + " m_InternalGroupIndex: " + effect.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + effect.m_InternalIndex.ToString());
					}
					else
					{
						Logger.Info(GameLog.MODULES, "ModuleControllerClient Trigger: " + ((WelreLia.Ability_Effects)effect.m_ModuleGuid).ToString()
														+ "(0x" + effect.m_ModuleGuid.ToString("X")
														+ "). GameObject: " + this.gameObject.ToString() + " m_InternalGroupIndex: " + effect.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + effect.m_InternalIndex.ToString());
					}

					Logger.Info(GameLog.MODULES, "type: " + triggerType.ToString() + " m_Affector: " + effect.m_Effect.m_Affector.ToString());
				}

				ProcessEffect(effect);
			}
		}
	}

	/// <summary>
	/// Takes each effect with the given trigger type and processes it only if it passes the damage,
	/// health and weapon filters below.
	/// </summary>
	[RPC]
	public void TriggerWithDataRPC(	ModuleEffect.TriggerType triggerType, 
									ModuleEffect.DamageType damageType, 
									ModuleEffect.HealthType healthType,
									bool isWeaponType,
									ModuleEffect.WeaponType weaponType,
									string tag)
	{
		foreach (ModuleEffectState effect in m_Effects)
		{
			if (effect.m_Effect.m_Trigger == triggerType)
			{
				if (DebugMediumOrHigher())
				{
					if (NetworkView.Get(this.gameObject) != null)
					{
						Logger.Info(GameLog.MODULES, "ModuleControllerClient TriggerWithDataRPC: " + ((WelreLia.Ability_Effects)effect.m_ModuleGuid).ToString()
														+ "(0x" + effect.m_ModuleGuid.ToString("X") + "). ViewID: " + NetworkView.Get(this.gameObject).viewID.ToString()
														+ " GameObject: " + this.gameObject.ToString() + " m_InternalGroupIndex: " + effect.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + effect.m_InternalIndex.ToString());
					}
					else
					{
						Logger.Info(GameLog.MODULES, "ModuleControllerClient TriggerWithDataRPC: " + ((WelreLia.Ability_Effects)effect.m_ModuleGuid).ToString()
														+ "(0x" + effect.m_ModuleGuid.ToString("X")
														+ "). GameObject: " + this.gameObject.ToString() + " m_InternalGroupIndex: " + effect.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + effect.m_InternalIndex.ToString());
					}

					Logger.Info(GameLog.MODULES, "type: " + triggerType.ToString() + " m_Affector: " + effect.m_Effect.m_Affector.ToString());
				}

				bool bPassedDamageTypeCheck = false;
				// Passes if either side is All or both are equal. For example, incoming damage
				// type All passes every effect, and an effect keyed to All passes any incoming
				// type.
				if (damageType == ModuleEffect.DamageType.All 
					|| effect.m_Effect.m_TriggerData.m_DamageType == ModuleEffect.DamageType.All 
					|| damageType == effect.m_Effect.m_TriggerData.m_DamageType)
				{
					bPassedDamageTypeCheck = true;

					if (DebugDetailed())
					{
						Logger.Info(GameLog.MODULES, "Passed damage type check");
					}
				}

				bool bPassedHealthTypeCheck = false;
				// Same rule as the damage check: All on either side, or an exact match.
				if (healthType == ModuleEffect.HealthType.All 
					|| effect.m_Effect.m_TriggerData.m_HealthType == ModuleEffect.HealthType.All 
					|| healthType == effect.m_Effect.m_TriggerData.m_HealthType)
				{
					bPassedHealthTypeCheck = true;

					if (DebugDetailed())
					{
						Logger.Info(GameLog.MODULES, "Passed health type check");
					}
				}

				// The weapon filter starts as passing. With a weapon event, an effect with a
				// specific weapon type needs an exact match, and a Tagged effect needs an equal
				// tag. Without a weapon event, only All or Current effects pass.
				bool bPassedWeaponCheck = true;
				if (isWeaponType == true && effect.m_Effect.m_TriggerData.m_WeaponType != ModuleEffect.WeaponType.All
						&& effect.m_Effect.m_TriggerData.m_WeaponType != ModuleEffect.WeaponType.Current
						&& effect.m_Effect.m_TriggerData.m_WeaponType != ModuleEffect.WeaponType.Tagged)
				{
					if (DebugDetailed())
					{
						Logger.Info(GameLog.MODULES, "weaponType: " + weaponType.ToString() + " m_TriggerData.m_WeaponType: " + effect.m_Effect.m_TriggerData.m_WeaponType.ToString());
					}

					if (effect.m_Effect.m_TriggerData.m_WeaponType != weaponType)
					{
						bPassedWeaponCheck = false;
					}
				}
				else if (isWeaponType == true && effect.m_Effect.m_TriggerData.m_WeaponType == ModuleEffect.WeaponType.Tagged)
				{
					if (effect.m_Effect.m_TriggerData.m_Tag != tag)
					{
						bPassedWeaponCheck = false;
					}
				}
				else if (isWeaponType == false && effect.m_Effect.m_TriggerData.m_WeaponType != ModuleEffect.WeaponType.All
						&& effect.m_Effect.m_TriggerData.m_WeaponType != ModuleEffect.WeaponType.Current)
				{
					bPassedWeaponCheck = false;
				}

				if (DebugDetailed())
				{
					Logger.Info(GameLog.MODULES, "bPassedWeaponCheck: " + bPassedWeaponCheck.ToString() + " m_Affector: " + effect.m_Effect.m_Affector.ToString());
				}

				// Non-short-circuit & gives the same result as &&, because all three flags are
				// already computed.
				if (bPassedDamageTypeCheck & bPassedHealthTypeCheck & bPassedWeaponCheck)
				{
					ProcessEffect(effect);
				}
			}
		}
	}

	/// <summary>
	/// Forwards the call to the ModuleController on each associated area as a direct local call,
	/// not a network RPC. Null or destroyed entries and objects without the component are skipped.
	/// </summary>
	[RPC]
	public void TriggerWithDataAreaRPC(	ModuleEffect.TriggerType triggerType, 
										ModuleEffect.DamageType damageType, 
										ModuleEffect.HealthType healthType,
										bool isWeaponType,
										ModuleEffect.WeaponType weaponType,
										string tag)
	{
		for (int i = 0; i < m_AssociatedAreas.Count; i++)
		{
			if (m_AssociatedAreas[i] != null)
			{
				ModuleController moduleControllerArea = m_AssociatedAreas[i].GetComponent<ModuleController>();

				if (moduleControllerArea)
				{
					moduleControllerArea.TriggerWithDataRPC(triggerType, damageType, healthType, isWeaponType, weaponType, tag);
				}
			}
		}
	}

	/// <summary>
	/// Area counterpart of TriggerRPC, forwarded with the same rules as TriggerWithDataAreaRPC.
	/// </summary>
	[RPC]
	public void TriggerAreaRPC(ModuleEffect.TriggerType triggerType, int moduleGuid, int index, int internalIndex)
	{
		for (int i = 0; i < m_AssociatedAreas.Count; i++)
		{
			if (m_AssociatedAreas[i] != null)
			{
				ModuleController moduleControllerArea = m_AssociatedAreas[i].GetComponent<ModuleController>();

				if (moduleControllerArea)
				{
					moduleControllerArea.TriggerRPC(triggerType, moduleGuid, index, internalIndex);
				}
			}
		}
	}

	/// <summary>
	/// Same filters as TriggerWithDataRPC, but only effects whose m_Source is the object behind
	/// sourceViewID are considered.
	/// </summary>
	[RPC]
	public void TriggerOnSourceRPC(	ModuleEffect.TriggerType triggerType, 
		uLink.NetworkViewID sourceViewID, 
									ModuleEffect.DamageType damageType, 
									ModuleEffect.HealthType healthType,
									bool isWeaponType,
									ModuleEffect.WeaponType weaponType,
									string tag)
	{
		uLink.NetworkView sourceNetworkView = uLink.NetworkView.Find(sourceViewID);

		// If the source view is not found on this client, nothing is processed.
		if (!sourceNetworkView)
		{
			return;
		}

		foreach (ModuleEffectState effect in m_Effects)
		{
			if (effect.m_Effect.m_Trigger == triggerType && effect.m_Source == sourceNetworkView.gameObject)
			{
				if (DebugMediumOrHigher())
				{
					if (NetworkView.Get(this.gameObject) != null)
					{
						Logger.Info(GameLog.MODULES, "ModuleControllerClient Trigger: " + ((WelreLia.Ability_Effects)effect.m_ModuleGuid).ToString()
														+ "(0x" + effect.m_ModuleGuid.ToString("X") + "). ViewID: " + NetworkView.Get(this.gameObject).viewID.ToString()
														+ " GameObject: " + this.gameObject.ToString() + " m_InternalGroupIndex: " + effect.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + effect.m_InternalIndex.ToString());
					}
					else
					{
						Logger.Info(GameLog.MODULES, "ModuleControllerClient Trigger: " + ((WelreLia.Ability_Effects)effect.m_ModuleGuid).ToString()
														+ "(0x" + effect.m_ModuleGuid.ToString("X")
														+ "). GameObject: " + this.gameObject.ToString() + " m_InternalGroupIndex: " + effect.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + effect.m_InternalIndex.ToString());
					}

					Logger.Info(GameLog.MODULES, "type: " + triggerType.ToString() + " m_Affector: " + effect.m_Effect.m_Affector.ToString());
				}

				bool bPassedDamageTypeCheck = false;
				if (damageType == ModuleEffect.DamageType.All 
					|| effect.m_Effect.m_TriggerData.m_DamageType == ModuleEffect.DamageType.All 
					|| damageType == effect.m_Effect.m_TriggerData.m_DamageType)
				{
					bPassedDamageTypeCheck = true;

					if (DebugDetailed())
					{
						Logger.Info(GameLog.MODULES, "Passed damage type check");
					}
				}

				bool bPassedHealthTypeCheck = false;
				if (healthType == ModuleEffect.HealthType.All 
					|| effect.m_Effect.m_TriggerData.m_HealthType == ModuleEffect.HealthType.All 
					|| healthType == effect.m_Effect.m_TriggerData.m_HealthType)
				{
					bPassedHealthTypeCheck = true;

					if (DebugDetailed())
					{
						Logger.Info(GameLog.MODULES, "Passed health type check");
					}
				}

				bool bPassedWeaponCheck = true;
				if (isWeaponType == true && effect.m_Effect.m_TriggerData.m_WeaponType != ModuleEffect.WeaponType.All
						&& effect.m_Effect.m_TriggerData.m_WeaponType != ModuleEffect.WeaponType.Current
						&& effect.m_Effect.m_TriggerData.m_WeaponType != ModuleEffect.WeaponType.Tagged)
				{
					if (DebugDetailed())
					{
						Logger.Info(GameLog.MODULES, "weaponType: " + weaponType.ToString() + " m_TriggerData.m_WeaponType: " + effect.m_Effect.m_TriggerData.m_WeaponType.ToString());
					}

					if (effect.m_Effect.m_TriggerData.m_WeaponType != weaponType)
					{
						bPassedWeaponCheck = false;
					}
				}
				else if (isWeaponType == true && effect.m_Effect.m_TriggerData.m_WeaponType == ModuleEffect.WeaponType.Tagged)
				{
					if (effect.m_Effect.m_TriggerData.m_Tag != tag)
					{
						bPassedWeaponCheck = false;
					}
				}
				else if (isWeaponType == false && effect.m_Effect.m_TriggerData.m_WeaponType != ModuleEffect.WeaponType.All
						&& effect.m_Effect.m_TriggerData.m_WeaponType != ModuleEffect.WeaponType.Current)
				{
					bPassedWeaponCheck = false;
				}

				if (DebugDetailed())
				{
					Logger.Info(GameLog.MODULES, "bPassedWeaponCheck: " + bPassedWeaponCheck.ToString() + " m_Affector: " + effect.m_Effect.m_Affector.ToString());
				}

				if (bPassedDamageTypeCheck & bPassedHealthTypeCheck & bPassedWeaponCheck)
				{
					ProcessEffect(effect);
				}
			}
		}
	}

	/// <summary>
	/// Launches a client projectile for one module effect entry. It requires the origin view, and
	/// the target view as well when a target ID is given.
	/// </summary>
	[RPC]
	void FireModuleProjectile(uLink.NetworkViewID originNetworkViewID, uLink.NetworkViewID targetNetworkViewID, int moduleGuid, int intGroupIndex, int intInternalIndex, Vector3 vStartPosition, Quaternion qDirection)
	{
		if (DebugMediumOrHigher())
		{
			if (NetworkView.Get(this.gameObject) != null)
			{
				Logger.Info(GameLog.MODULES, "ModuleControllerClient FireModuleProjectile: " + ((WelreLia.Ability_Effects)moduleGuid).ToString()
												+ "(0x" + moduleGuid.ToString("X") + "). ViewID: " + NetworkView.Get(this.gameObject).viewID.ToString()
												+ " GameObject: " + this.gameObject.ToString() + " internalGroupIndex: " + intGroupIndex.ToString() + " m_InternalIndex: " + intInternalIndex.ToString());
			}
			else
			{
				Logger.Info(GameLog.MODULES, "ModuleControllerClient FireModuleProjectile: " + ((WelreLia.Ability_Effects)moduleGuid).ToString()
												+ "(0x" + moduleGuid.ToString("X")
												+ "). GameObject: " + this.gameObject.ToString() + " internalGroupIndex: " + intGroupIndex.ToString() + " internalIndex: " + intInternalIndex.ToString());
			}

			Logger.Info(GameLog.MODULES, "vStartPosition: " + vStartPosition.ToString() + " qDirection: " + qDirection.ToString() + " originID: " + originNetworkViewID.ToString() + " targetID: " + targetNetworkViewID.ToString());
		}

		ProjectileTargetListenerData missileProperties = new ProjectileTargetListenerData();

		uLink.NetworkView originNetworkView = uLink.NetworkView.Find(originNetworkViewID);

		if (!originNetworkView)
		{
			return;
		}

		// An unassigned target ID launches an untargeted projectile; an assigned ID whose view
		// cannot be found aborts the launch.
		if (targetNetworkViewID != uLink.NetworkViewID.unassigned)
		{
			uLink.NetworkView targetNetworkView = uLink.NetworkView.Find(targetNetworkViewID);

			if (!targetNetworkView)
			{
				return;
			}

			missileProperties.m_Target = targetNetworkView.gameObject;
		}
		else
		{
			missileProperties.m_Target = null;
		}

		// Homing strength is fixed at 1 for every projectile launched here.
		missileProperties.m_HomingCapability = 1f;

		ModuleData moduleData = ModuleManager.GetModule(moduleGuid);

		// The null checks do not guard the range: intGroupIndex and intInternalIndex must be valid
		// indices into the module's arrays, or the indexer throws.
		if (moduleData != null && moduleData.m_ModuleEffects[intGroupIndex] != null && moduleData.m_ModuleEffects[intGroupIndex].m_Effects[intInternalIndex] != null)
		{
			GameObject entityPrefab = moduleData.m_ModuleEffects[intGroupIndex].m_Effects[intInternalIndex].m_EntitySpawnCategoryData.m_ClientEntityPrefab;

			int moduleGuidForProjectile = moduleGuid;

			// A non-zero m_ModuleGuidToAdd replaces the firing module's guid on the projectile;
			// zero keeps the firing module's guid.
			if (moduleData.m_ModuleEffects[intGroupIndex].m_Effects[intInternalIndex].m_EntitySpawnCategoryData.m_ModuleGuidToAdd != 0)
			{
				moduleGuidForProjectile = moduleData.m_ModuleEffects[intGroupIndex].m_Effects[intInternalIndex].m_EntitySpawnCategoryData.m_ModuleGuidToAdd;
			}

			bool bCollisionWithTargetOnly = false;
			// Collision with the target only is honoured only when a target was resolved, so
			// untargeted shots keep normal collision.
			if (missileProperties.m_Target)
			{
				bCollisionWithTargetOnly = moduleData.m_ModuleEffects[intGroupIndex].m_Effects[intInternalIndex].m_EntitySpawnCategoryData.m_CollisionWithTargetOnly;
			}

			Projectile.Launch(	originNetworkView.gameObject, 
				-1, 
				entityPrefab, 
				vStartPosition, 
				qDirection, 
				moduleGuidForProjectile, 
				true, 
				0, 
				0f, 
				1f, 
				1f, 
				false, 
				null, 
				missileProperties, 
				bCollisionWithTargetOnly);
		}
	}

	/// <summary>
	/// Resolves the attacker from its view ID and refreshes the cached controller, so RemoveEffect
	/// can forward Attacker-affector removals.
	/// </summary>
	[RPC]
	void SetAttackerRPC(uLink.NetworkViewID attackerViewID)
	{
		GameObject attacker = null;

		// Both an unassigned ID and an unknown view leave attacker null, which clears
		// m_AttackerModuleController below.
		if (attackerViewID != uLink.NetworkViewID.unassigned)
		{
			uLink.NetworkView targetNetworkView = uLink.NetworkView.Find(attackerViewID);

			if (targetNetworkView)
			{
				attacker = targetNetworkView.gameObject;
			}
		}

		m_Attacker = attacker;

		if (attacker != null)
		{
			m_AttackerModuleController = attacker.GetComponent<ModuleController>();

			if (DebugDetailed())
			{
				if (NetworkView.Get(this.gameObject) != null)
				{
					Logger.Info
					(
						GameLog.MODULES, "ModuleControllerClient SetAttacker: " +
						m_Attacker.ToString() + " ViewID: " + NetworkView.Get(this.gameObject).viewID.ToString()
						+ " GameObject: " + this.gameObject.ToString()
					);
				}
				else
				{
					Logger.Info
					(
						GameLog.MODULES, "ModuleControllerClient SetAttacker: " +
						m_Attacker.ToString() + " GameObject: " + this.gameObject.ToString()
					);
				}
			}
		}
		else
		{
			m_AttackerModuleController = null;

			if (DebugDetailed())
			{
				if (NetworkView.Get(this.gameObject) != null)
				{
					Logger.Info(GameLog.MODULES, "ModuleControllerClient SetAttacker: null ViewID: " + NetworkView.Get(this.gameObject).viewID.ToString()
													+ " GameObject: " + this.gameObject.ToString());
				}
				else
				{
					Logger.Info(GameLog.MODULES, "ModuleControllerClient SetAttacker: null GameObject: " + this.gameObject.ToString());
				}
			}
		}
	}
	
	/// <summary>
	/// Adds a SimpleFactionProvider on first use, so later calls reuse the same component and only
	/// update its faction.
	/// </summary>
	[RPC]
	void SetFactionForSpawnedEntity(Faction faction)
	{
		SimpleFactionProvider simpleFactionProvider = this.gameObject.GetComponent<SimpleFactionProvider>();

		if (!simpleFactionProvider)
		{
			simpleFactionProvider = this.gameObject.AddComponent<SimpleFactionProvider>();
		}

		if (simpleFactionProvider)
		{
			simpleFactionProvider.SetFaction(faction);
		}
	}

	/// <summary>
	/// Besides storing the level, it switches raycast debug on only for Detailed and off for every
	/// other level.
	/// </summary>
	[RPC]
	void SetDebugLevelRPC(DebugLevel debugLevel)
	{
		m_DebugLevel = debugLevel;

		if (m_MultiPointRaycast)
		{
			if (m_DebugLevel != ModuleController.DebugLevel.Detailed)
			{
				m_MultiPointRaycast.SetDebug(false);
			}
			else
			{
				m_MultiPointRaycast.SetDebug(true);
			}
		}
	}

	/// <summary>
	/// For non-player objects, stops for-duration VFX and hides the renderers, then leaves the
	/// server request to _Update once no VFX remain.
	/// </summary>
	[RPC]
	void RequestDestroy()
	{
		if (m_WeaponControl)
		{
			Logger.Error(GameLog.MODULES, "RequestDestroy called on: " + this.gameObject.ToString() + " however, it seems this is a player.");
		}
		else
		{
			StopForDurationVFX();
			m_WaitingToDestroy = true;
			GameObjectExtensions.SetRenderState(this.gameObject, false);

		}
	}

	//Return false if the endtime should not be added to the list (this is used for things with a duration of 0.  Essentially one-shot effects.
	bool InitiateEffect(ModuleEffectState effectState, out int numberOfEffects)
	{
		// Marked before the switch, so initiating a one-shot effect also counts as a change.
		m_EffectsChanged = true;

		numberOfEffects = 0;

		// Trigger types not listed here are only checked for duration below.
		switch (effectState.m_Effect.m_Trigger)
		{
			case ModuleEffect.TriggerType.OnUserHit:
				{
					// OnUserHit fires at once only on the user itself and only when the duration
					// at m_SpecialIndex is zero or less. Only this branch adds its ProcessEffect
					// count to numberOfEffects, so the other branches leave it at 0.
					if (this.gameObject == effectState.m_User && effectState.m_Effect.m_Duration[effectState.m_SpecialIndex] <= 0f)
					{
						if (DebugDetailed())
						{
							Logger.Info(GameLog.MODULES, "ModuleControllerClient InitiateEffect - calling ProcessEffect");
						}

						numberOfEffects += ProcessEffect(effectState);
					}
				}
				break;

			case ModuleEffect.TriggerType.OnImpact:
				{
					if (DebugDetailed())
					{
						Logger.Info(GameLog.MODULES, "ModuleControllerClient InitiateEffect - calling ProcessEffect");
					}

					ProcessEffect(effectState);
				}
				break;

			case ModuleEffect.TriggerType.OnActivation:
				{
					// Only based on duration if there is no tick rate (besides, it is ignored).  Or, the tick rate is longer than the duration (such as 0.5 second effect with a 1 second tick rate)
					// Also, still react appropriately if dealing with vfx/tracers type modifiers, and not overriding the tick rate for that.
					if (effectState.m_Effect.m_TickRate == 0.0f || effectState.m_Effect.m_TickRate > effectState.m_OriginalDuration
							|| (effectState.m_Effect.m_VFXCategoryData.m_Active == true && (effectState.m_Effect.m_VFXCategoryData.m_Type == ModuleEffect.VFXCategory.VFXType.ForDuration
							|| effectState.m_Effect.m_VFXCategoryData.m_Type == ModuleEffect.VFXCategory.VFXType.OverrideMaterial
							|| effectState.m_Effect.m_VFXCategoryData.m_Type == ModuleEffect.VFXCategory.VFXType.OverrideShader
							|| effectState.m_Effect.m_VFXCategoryData.m_Type == ModuleEffect.VFXCategory.VFXType.OverrideTint)))
					{
						// Example: a tick rate of 0.25 and a duration of 2 with no qualifying VFX
						// goes to the else branch and waits for ticks. A tick rate of 0 always
						// processes now.
						if (DebugDetailed())
						{
							Logger.Info(GameLog.MODULES, "ModuleControllerClient InitiateEffect - calling ProcessEffect");
						}

						ProcessEffect(effectState);
					}
					else
					{
						if (DebugDetailed())
						{
							Logger.Info(GameLog.MODULES, "ModuleControllerClient InitiateEffect - not doing, as has tick rate.  So should only process on tick.");
						}
					}
				}
				break;
		}

		// One-shot effects should not be continued.
		if (effectState.m_Effect.m_Duration[effectState.m_SpecialIndex] <= 0.0f)
		{
			// The caller uses false to skip tracking an end time for zero-duration effects.
			return false;
		}
		else
		{
			// Lasting effects get their radius VFX here, once the trigger handling is done.
			AddRadiusVFX(effectState);
			return true;
		}
	}

	/// <summary>
	/// Fires OnEffectRemoval effects one last time, forwards the removal to the affected
	/// controller, and strips every visual this effect added.
	/// </summary>
	private void RemoveEffect(ModuleEffectState a, bool b = true)
	{
		m_EffectsChanged = true;
		
		if (a.m_Effect.m_Trigger == ModuleEffect.TriggerType.OnEffectRemoval)
		{
			if (DebugDetailed())
			{
				Logger.Info(GameLog.MODULES, "ModuleControllerClient RemoveEffect - calling ProcessEffect - trigger is OnEffectRemoval");
			}

			// With a stack size of 0 and m_StackSizeOnRemoval of 3, ProcessEffect runs with 3 and
			// the size is then restored to 0. A positive stack size is used as it is.
			int originalStackSize = a.m_CurrentStackSize;

			if (a.m_CurrentStackSize <= 0)
			{
				a.m_CurrentStackSize = a.m_StackSizeOnRemoval;
			}
			// Forced active only for this final ProcessEffect call, and always left inactive
			// afterwards, whatever its earlier state.
			a.m_Active = true;

			ProcessEffect(a);

			a.m_Active = false;

			if (originalStackSize <= 0)
			{
				a.m_CurrentStackSize = originalStackSize;
			}
		}

		// Forwarded calls pass false, so the receiving controller removes locally and never
		// forwards back.
		if (b)
		{
			if (a.m_Effect.m_Affector == ModuleEffect.Affector.Target)
			{
				if (m_Target && m_TargetModuleController)
				{
					m_TargetModuleController.RemoveEffect(a, false);
				}
			}
			else if (a.m_Effect.m_Affector == ModuleEffect.Affector.Source)
			{
				if (a.m_Source && a.m_SourceModuleController)
				{
					a.m_SourceModuleController.RemoveEffect(a, false);
				}
			}
			else if (a.m_Effect.m_Affector == ModuleEffect.Affector.Attacker)
			{
				if (m_Attacker && m_AttackerModuleController)
				{
					m_AttackerModuleController.RemoveEffect(a, false);
				}
			}
		}

		RemoveFromOrientList(a);
		// Called twice because for-duration VFX are removed once normally and once with the radius
		// flag, which covers both kinds that InitiateEffect may have created.
		RemoveForDurationVFX(a);
		RemoveForDurationVFX(a, true);
		RemoveTracers(a);

		CleanUpOneShotVFXList();
		CleanUpSpawnedEntities();

		// Areas don't store these, so don't need to remove them in this situation.
		if (m_IsArea == false)
		{
			RemoveOverrideMaterialShaderTint(a);
			RemoveWeaponVFXModification(a);
		}

		// Dispatched after every removal, including forwarded ones, so listeners can refresh their
		// module state.
		ModulesChangedEvent modulesChangedEvent = new ModulesChangedEvent();
		EventDispatcher.instance.DispatchEvent(modulesChangedEvent, true);
	}

	/// <summary>
	/// Stops the module's audio and hides VFX on another controller. SendMessage with
	/// DontRequireReceiver reaches components on this object and raises no error if none handles
	/// the message.
	/// </summary>
	private void PostRemoveEffect(int moduleGuid, ModuleController moduleController)
	{
		StopAudio(moduleGuid);

		if (moduleController != this)
		{
			if (moduleController != null)
			{
				moduleController.UpdateVFXVisibilityState(false);
			}
		}
		
		SendMessage("RemoveModuleEffectCompleted", moduleGuid, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Notifies components on this object that a module has been added; no receiver is required.
	/// </summary>
	private void PostAddEffect(int moduleGuid, ModuleController moduleController)
	{
		SendMessage("AddModuleEffectCompleted", moduleGuid, SendMessageOptions.DontRequireReceiver);
	}

	private int ProcessEffectForAffector(ModuleEffectState effectState)
	{
		return ProcessEffect(effectState);
	}

	/// <summary>
	/// Area objects that the area RPCs forward to; entries may be null and are skipped.
	/// </summary>
	private List<GameObject> m_AssociatedAreas = new List<GameObject>();

	private bool m_Initialised = false;

	private float m_CurrentSpeed = 0.0f;

	private bool m_Grounded = true;
	private bool m_InRobotForm = true;
	private float m_AimY = 0.0f;

	private bool m_RemoveAllEffects = false;

	private float m_ThreatPoints = 0f;

	private int m_IndependentIndex = 0;
	/// <summary>
	/// The initial capacity of 16 only delays list growth; it is not a limit.
	/// </summary>
	private List<ModuleEffectGroup> m_GroupsAlreadyCounted = new List<ModuleEffectGroup>(16);
	private List<GameObject> m_GroupsAlreadyCountedSource = new List<GameObject>(16);
	private List<int> m_GroupsAlreadyCountedIndependentValue = new List<int>(16);
}

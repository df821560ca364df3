/*
 * Handles the client-side visuals and triggers of module effects on one object. This covers weapon
 * VFX overrides and additions, one-shot and for-duration effects, and repeating tracer volleys,
 * plus proximity triggers, a prevent-damage RPC, movement state and one-time setup. Tracers run
 * from AddTracers to SetupAndFireTracers, which takes a targeting point from the effect's affector
 * and a firing controller from its anchor, then to that controller's FireTracers and on to
 * LaunchTracer for each weapon socket. UpdateTracers refires registered entries at their fire
 * rate. A list of associated area objects is searched when checking for remaining VFX, is stopped
 * along with this object's for-duration VFX, and is destroyed with this controller.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class ModuleController : MonoBehaviour
{
	/// <summary>
	/// Levels are ordered from least to most output; DebugBasicOrHigher, DebugMediumOrHigher and
	/// DebugDetailed each test for a level at or above their own, so adding a level means updating
	/// those checks.
	/// </summary>
	public enum DebugLevel
	{
		None,		// absolutely no debug
		Basic,		// minimal debug such as which events are being triggered and which effects they invoked
		Medium,		// more in depth debug of why various checks pass or fail etc.
		Detailed	// tons of debug
	}

	/// <summary>
	/// Fills in the prefab of each weapon VFX entry still waiting for one, but only after its
	/// module reports its assets loaded. Entries whose module is missing or still loading stay
	/// pending and are retried on the next call. Until an entry gets a prefab, GetWeaponVFXOverride
	/// and GetWeaponVFXAdditions ignore it.
	/// </summary>
	private void HandlePendingWeaponVFXData()
	{
		for (int i = m_WeaponVFXData.Count - 1; i >= 0; --i)
		{
			if (m_WeaponVFXData[i].m_Prefab == null)
			{
				ModuleData mod = ModuleManager.GetModule(m_WeaponVFXData[i].m_ModuleGuid);
				if (mod != null && mod.AssetsAreLoaded())
				{
					GameObject prefab = m_WeaponVFXData[i].m_VFXCategoryData.m_Prefab;
					if (prefab != null)
					{
						// The entry is read into a local, changed and stored back at the same
						// index, so the list keeps the change even when its element type is a
						// value type.
						WeaponVFXData sdata = m_WeaponVFXData[i];
						sdata.m_Prefab = prefab;
						m_WeaponVFXData[i] = sdata;
					}
				}
			}
		}
	}

	/// <summary>
	/// Picks one replacement prefab for the given type, weapon index and special flag from the
	/// non-additional entries, or returns null if none match. The best priority seen so far starts
	/// at 0, so entries with negative priority are never chosen. Ties go to the later entry because
	/// only a strictly lower priority is skipped. For example, matching priorities 2, 5, 5 return
	/// the prefab of the last 5.
	/// </summary>
	public GameObject GetWeaponVFXOverride(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType aType, int aWeaponIndex, bool aSpecial)
	{
		GameObject retval = null;
		int priority = 0;
		for (int i = 0; i < m_WeaponVFXData.Count; ++i)
		{
			if (m_WeaponVFXData[i].m_Prefab == null)
				continue;

			if (m_WeaponVFXData[i].m_Data.m_Additional == true)
				continue;

			if (m_WeaponVFXData[i].m_Data.m_Type != aType)
				continue;

			if (m_WeaponVFXData[i].m_Data.m_WeaponIndex != aWeaponIndex)
				continue;

			if (m_WeaponVFXData[i].m_Data.m_Special != aSpecial)
				continue;

			if (m_WeaponVFXData[i].m_Data.m_Priority < priority)
				continue;

			//so it takes priority
			priority = m_WeaponVFXData[i].m_Data.m_Priority;
			retval = m_WeaponVFXData[i].m_Prefab;
		}

		return retval;
	}

	/// <summary>
	/// Collects every additional entry that matches on type, weapon index and special flag, in list
	/// order. No priority is applied, and with no matches the result is an empty array rather than
	/// null.
	/// </summary>
	public GameObject[] GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType aType, int aWeaponIndex, bool aSpecial)
	{
		List<GameObject> retval = new List<GameObject>();
		for (int i = 0; i < m_WeaponVFXData.Count; ++i)
		{
			if (m_WeaponVFXData[i].m_Prefab == null)
				continue;

			if (m_WeaponVFXData[i].m_Data.m_Additional == false)
				continue;

			if (m_WeaponVFXData[i].m_Data.m_Type != aType)
				continue;

			if (m_WeaponVFXData[i].m_Data.m_WeaponIndex != aWeaponIndex)
				continue;

			if (m_WeaponVFXData[i].m_Data.m_Special != aSpecial)
				continue;

			//so add to the list
			retval.Add(m_WeaponVFXData[i].m_Prefab);
		}
		
		return retval.ToArray();
	}

	public void FireActivationVFX(GameObject activatorPrefab)
	{
		// Uses Unity's object truth test, so a destroyed prefab counts as absent as well as a null
		// one.
		if (activatorPrefab)
		{
			VisualEffect vfxScript = VisualEffect.Play(activatorPrefab, gameObject);
			if (vfxScript)
			{
				AddOneShotVFXToList(vfxScript);
			}
		}
	}
	
	/// <summary>
	/// Reports whether any effect is still playing here, or in an associated area when this
	/// controller is not itself an area. Finished one-shots are pruned first so they do not count.
	/// Areas skip the area search, so the recursion is one level deep.
	/// </summary>
	public bool HasVFXRemaining()
	{		
		CleanUpOneShotVFXList();
		
		int count = m_ForDurationVFXList.Count;
		if (count > 0)
		{
			return true;
		}
		
		count = m_OneShotVFXList.Count;
		if (count > 0)
		{
			return true;
		}
		
		if (!m_IsArea)
		{
			int areaCount = m_AssociatedAreas.Count;
			for (int i=0; i<areaCount; ++i)
			{
				if (m_AssociatedAreas[i] != null)
				{
					ModuleController mc = m_AssociatedAreas[i].GetComponent<ModuleController>();
					if (mc != null && mc.HasVFXRemaining())
					{
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Stops every still-active for-duration effect, with radius effects stopped with false and the
	/// rest with true. It then empties the list whether or not each effect was active, and passes
	/// the stop on to each associated area's controller.
	/// </summary>
	public void StopForDurationVFX()
	{
		int vfxCount = m_ForDurationVFXList.Count;
		for (int i=0; i<vfxCount; ++i)
		{
			if (VisualEffect.IsActive(m_ForDurationVFXList[i].m_VFX) == true)
			{
				if (m_ForDurationVFXList[i].m_RadiusVFX == true)
				{
					m_ForDurationVFXList[i].m_VFX.Stop(false);
				}
				else
				{
					m_ForDurationVFXList[i].m_VFX.Stop(true);
				}
			}
		}
		
		m_ForDurationVFXList.Clear();
		
		int areaCount = m_AssociatedAreas.Count;
		for (int i=0; i<areaCount; ++i)
		{
			if (m_AssociatedAreas[i] != null)
			{
				ModuleController mc = m_AssociatedAreas[i].GetComponent<ModuleController>();
				if (mc)
				{
					mc.StopForDurationVFX();
				}
			}
		}
	}
	
	/// <summary>
	/// Pushes both timers forward by one period rather than resetting them. For example, a tick
	/// rate of 0.5 moves a current tick of 1.0 to 1.5. A tick rate of zero leaves the tick alone,
	/// and the conditional timer only moves when it is already non-zero.
	/// </summary>
	private void SyncTickTimers(ModuleEffectState a_state)
	{
		if (a_state.m_Effect.m_TickRate != 0.0f)
		{
			a_state.m_CurrentTick += a_state.m_Effect.m_TickRate;
		}
		if (a_state.m_ConditionalCheckTimer != 0.0f)
		{
			a_state.m_ConditionalCheckTimer += a_state.m_Effect.m_ConditionalCategoryData.m_RepeatCheckTick;
		}
	}

	/// <summary>
	/// Builds the aim rotation with the player's spine pitch adjustment as the X angle and AimY as
	/// the yaw. It returns no rotation when there is no player control.
	/// </summary>
	private Quaternion GetAimAdjust()
	{
		if (m_PlayerControl)
		{
			return Quaternion.Euler(m_PlayerControl.AimSpineXAdjust(), AimY, 0.0f);
		}

		return Quaternion.identity;
	}

	/// <summary>
	/// An effect with non-zero remaining duration is registered for repeat firing, with its first
	/// repeat one fire rate after now. A zero-duration effect is never registered and fires just
	/// once. Either way one volley is fired at once, except when the state is already registered,
	/// which logs an error and returns without firing.
	/// </summary>
	private void AddTracers(ModuleEffectState aState, bool aVisible)
	{
		if (aState.m_RemainingDuration != 0.0f)
		{
			if (FindTracers(aState) != -1)
			{
				Logging.Logger.Error(GameLog.MODULES,  "AddTracers Error: EffectState already in list.  ModuleGuid: " + aState.m_ModuleGuid.ToString("X") + " TUUid: " + ((WelreLia.Ability_Effects)aState.m_ModuleGuid).ToString());
				return;
			}

			TracerVFXData data = new TracerVFXData();
			data.m_EffectState = aState;
			data.m_Visible = aVisible;
			data.m_NextFireTime = Time.time + aState.m_Effect.m_VFXCategoryData.m_TracerData.m_FireRate;

			m_TracerVFXData.Add(data);
		}

		SetupAndFireTracers(aState);
	}

	/// <summary>
	/// Linear search by state reference; -1 means the state has no tracer entry.
	/// </summary>
	private int FindTracers(ModuleEffectState aState)
	{
		for (int d = 0; d < m_TracerVFXData.Count; ++d)
		{
			if (m_TracerVFXData[d].m_EffectState == aState)
			{
				return d;
			}
		}

		return -1;
	}

	/// <summary>
	/// Walks backwards so RemoveAt does not shift unvisited entries, and removes every entry for
	/// the state, not just the first.
	/// </summary>
	private void RemoveTracers(ModuleEffectState aState)
	{
		for (int d = m_TracerVFXData.Count - 1; d >= 0; --d)
		{
			if (m_TracerVFXData[d].m_EffectState == aState)
			{
				m_TracerVFXData.RemoveAt(d);
			}
		}
	}

	/// <summary>
	/// Fires each due entry at most once per call. The next time is measured from the current time
	/// rather than the missed schedule, so a late frame does not cause a catch-up burst. For
	/// example, with fire rate 0.2, next time 1.0 and current time 1.05, it fires and the next time
	/// becomes 1.25. With a fire rate of zero, the entry fires on every call.
	/// </summary>
	private void UpdateTracers()
	{
		float curTime = Time.time;
		for (int d = 0; d < m_TracerVFXData.Count; ++d)
		{
			if (curTime >= m_TracerVFXData[d].m_NextFireTime)
			{
				// The entry is read into a local, updated and stored back at the same index, so
				// the list keeps the new fire time.
				TracerVFXData sdata = m_TracerVFXData[d];
				SetupAndFireTracers(sdata.m_EffectState);
				sdata.m_NextFireTime = curTime + sdata.m_EffectState.m_Effect.m_VFXCategoryData.m_TracerData.m_FireRate;
				m_TracerVFXData[d] = sdata;
			}
		}
	}

	private void SetupAndFireTracers(ModuleEffectState a_state)
	{
		//so don't attempt to fire off tracers if we're still pending prefabs from the modules
		if (a_state.m_Effect.m_VFXCategoryData.m_TracerData.m_UseModulePrefabs == false)
		{
			ModuleData mod = ModuleManager.GetModule(a_state.m_ModuleGuid);
			if (mod != null && mod.AssetsAreLoaded())
			{
				GameObject prefab = a_state.m_Effect.m_VFXCategoryData.m_Prefab;
				if (prefab == null)
				{
					Logging.Logger.Warning(GameLog.MODULES, "FireTracers unable to fire tracer as assets aren't loaded yet.");
					return;
				}
			}
		}

		//so figure out where we'll 'fire' from
		Vector3 vFireFrom = Vector3.zero;
		//and we'll use this controller's target context
		ModuleController fromMC = null;

		// Only the Area affector sets a cone and a range. Every other affector keeps a cone of
		// zero, which fires a single round, and the largest float as the range.
		float fConeAngle = 0.0f;
		float fRange = float.MaxValue;
		switch (a_state.m_Effect.m_Affector)
		{
			case ModuleEffect.Affector.Area:
				// A zero targeting point tells LaunchTracer to aim from the launch point's own
				// locators rather than at a world position.
				vFireFrom = Vector3.zero;
				fConeAngle = a_state.m_Effect.m_AreaCategoryData.m_ConeAngle;
				fRange = a_state.m_Effect.m_AreaCategoryData.m_HeightOrRange;
				break;
			case ModuleEffect.Affector.Attacker:
				if (m_Attacker == null)
				{
					Logging.Logger.Error(GameLog.MODULES, "FireTracers Affector is Attacker but m_Attacker is null");
					return;
				}
				vFireFrom = m_Attacker.transform.position;
				{
					// A child named "TargetBox", searched for by name, replaces the object's
					// origin as the point to aim at when one exists.
					GameObject vBox = GameObjectExtensions.FindChildGameObjectByName(m_Attacker, "TargetBox", true);
					if (vBox)
					{
						vFireFrom = vBox.transform.position;
					}
				}
				break;
			case ModuleEffect.Affector.Source:
				vFireFrom = a_state.m_Source.transform.position;
				{
					GameObject vBox = GameObjectExtensions.FindChildGameObjectByName(a_state.m_Source, "TargetBox", true);
					if (vBox)
					{
						vFireFrom = vBox.transform.position;
					}
				}
				break;
			case ModuleEffect.Affector.Target:
				if (m_Target == null)
				{
					Logging.Logger.Error(GameLog.MODULES, "FireTracers Affector is Target but m_Target is null");
					return;
				}
				vFireFrom = m_Target.transform.position;
				{
					GameObject vBox = GameObjectExtensions.FindChildGameObjectByName(m_Target, "TargetBox", true);
					if (vBox)
					{
						vFireFrom = vBox.transform.position;
					}
				}
				break;
			case ModuleEffect.Affector.User:
				vFireFrom = a_state.m_User.transform.position;
				{
					GameObject vBox = GameObjectExtensions.FindChildGameObjectByName(a_state.m_User, "TargetBox", true);
					if (vBox)
					{
						vFireFrom = vBox.transform.position;
					}
				}
				break;
			default:
				Logging.Logger.Error(GameLog.MODULES, "FireTracers Affector is invalid: " + a_state.m_Effect.m_Affector.ToString());
				return;
		}

		//now determine what is the actual firing point
		switch (a_state.m_Effect.m_VFXCategoryData.m_Anchor)
		{
			case ModuleEffect.Affector.Area:
				fromMC = this;
				break;
			case ModuleEffect.Affector.Attacker:
				if (m_AttackerModuleController == null)
				{
					Logging.Logger.Error(GameLog.MODULES, "FireTracers m_VFXCategoryData.m_Anchor is Attacker but m_AttackerModuleController is null");
					return;
				}
				fromMC = m_AttackerModuleController;
				break;
			case ModuleEffect.Affector.Source:
				// Source and User anchors take the state's controllers without a null check here;
				// a null one is caught by the check after this switch.
				fromMC = a_state.m_SourceModuleController;
				break;
			case ModuleEffect.Affector.Target:
				if (m_TargetModuleController == null)
				{
					Logging.Logger.Error(GameLog.MODULES, "FireTracers m_VFXCategoryData.m_Anchor is Target but m_TargetModuleController is null");
					return;
				}
				fromMC = m_TargetModuleController;
				break;
			case ModuleEffect.Affector.User:
				fromMC = a_state.m_UserModuleController;
				break;
			default:
				Logging.Logger.Error(GameLog.MODULES, "FireTracers m_VFXCategoryData.m_Anchor is invalid: " + a_state.m_Effect.m_VFXCategoryData.m_Anchor.ToString());
				return;
		}

		if (fromMC == null)
		{
			Logging.Logger.Error(GameLog.MODULES, "FireTracers m_FromMC is null, unable to continue");
			return;
		}

		// Actually handle firing this, as this gives the flexibility of distance to check against etc.
		fromMC.FireTracers(a_state, fRange, fConeAngle, vFireFrom);
	}

	public void FireTracers(ModuleEffectState aState, float aRange, float aConeAngle, Vector3 aFireFrom)
	{
		// When neither weapon socket is found, the object itself is used as the right-hand launch
		// point. When both are found, two separate volleys are launched.
		GameObject weaponVFXSocket = GetGameObjectToUse(gameObject, PlayedOn.WeaponLeft);
		GameObject weaponVFXSocketRight = GetGameObjectToUse(gameObject, PlayedOn.WeaponRight);
		if (weaponVFXSocket == null && weaponVFXSocketRight == null)
			weaponVFXSocketRight = gameObject;

		bool bUseModulePrefabs = aState.m_Effect.m_VFXCategoryData.m_TracerData.m_UseModulePrefabs;

		//and and fire off projectiles until we exceed our max
		ModuleData mod = ModuleManager.GetModule(aState.m_ModuleGuid);
		// Nothing is fired while the module is missing or its assets are still loading.
		if (mod != null && mod.AssetsAreLoaded())
		{
			// With module prefabs, the module's projectile is used along with its VFX, impact VFX,
			// decal and the matching additions for the current weapon with the special flag set.
			// Otherwise only the effect's own prefab is used, with no VFX, impact VFX or decal.
			GameObject projectilePrefab = mod.m_ProjectilePrefab; //so this is the traveling part
			if (bUseModulePrefabs == false)
			{
				projectilePrefab = aState.m_Effect.m_VFXCategoryData.m_Prefab;
			}

			if (projectilePrefab != null)
			{
				GameObject projectileVFXPrefab = null;
				GameObject[] projectileVFXAdditions = null;
				if (bUseModulePrefabs == true)
				{
					projectileVFXPrefab = mod.m_ProjectileVFXPrefab;
					projectileVFXAdditions = GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ProjectileVFXPrefab, m_WeaponControl.m_CurrentWeaponIndex, true);
				}

				GameObject impactVFX = null;
				GameObject[] impactVFXAdditions = null;
				if (bUseModulePrefabs == true)
				{
					impactVFX = mod.m_ImpactVFXPrefab;
					impactVFXAdditions = GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactVFXPrefab, m_WeaponControl.m_CurrentWeaponIndex, true);
				}

				GameObject decal = null;
				GameObject[] decalAdditions = null;
				if (bUseModulePrefabs == true)
				{
					decal = mod.m_ImpactDecal;
					decalAdditions = GetWeaponVFXAdditions(ModuleEffect.VFXCategory.WeaponVFXModification.WeaponVFXOverrideType.ImpactDecal, m_WeaponControl.m_CurrentWeaponIndex, true);
				}

				if (weaponVFXSocket)
				{
					LaunchTracer(gameObject, aState.m_ModuleGuid, weaponVFXSocket, aFireFrom, aRange, aConeAngle, aState.m_Effect.m_VFXCategoryData.m_TracerData.m_ConeMaxTracersPerShot,
									projectilePrefab, projectileVFXPrefab, projectileVFXAdditions, impactVFX, impactVFXAdditions, decal, decalAdditions);
				}
				if (weaponVFXSocketRight)
				{
					LaunchTracer(gameObject, aState.m_ModuleGuid, weaponVFXSocketRight, aFireFrom, aRange, aConeAngle, aState.m_Effect.m_VFXCategoryData.m_TracerData.m_ConeMaxTracersPerShot,
									projectilePrefab, projectileVFXPrefab, projectileVFXAdditions, impactVFX, impactVFXAdditions, decal, decalAdditions);
				}
			}
		}

	}

	private void LaunchTracer(GameObject aOwner, int aId, GameObject aLaunchPoint, Vector3 aTargetingPoint, float aRange, float aConeAngle, int aMaxShots,
								GameObject aProjectilePrefab, GameObject aProjectileVFXPrefab, GameObject[] aProjectileVFXAdditions, GameObject aImpactVFXPrefab, 
								GameObject[] aImpactVFXAdditions, GameObject aImpactDecal, GameObject[] aImpactDecalAdditions)
	{
		//so now fire the tracer so we can get the 'impact' calcs done, etc.
		Vector3 vFirePosi = aLaunchPoint.transform.position;
		// A child named "Loc_TargetingB", searched for by name, replaces the launch point's
		// position as the muzzle position when present.
		GameObject weaponGO = GameObjectExtensions.FindChildGameObjectByName(aLaunchPoint, "Loc_TargetingB", true);
		if (weaponGO)
		{
			vFirePosi = weaponGO.transform.position; //try to cast forward
		}
		
		Vector3 vDir = aLaunchPoint.transform.forward; //default direction is straight ahead
		//without a targeting point, set the direction from the launch point's targeting locators
		if (aTargetingPoint == Vector3.zero)
		{
			//do targeting from A..B
			GameObject targetingStart = GameObjectExtensions.FindChildGameObjectByName(aLaunchPoint, "Loc_TargetingA", true);
			if (targetingStart)
			{
				vDir = (vFirePosi - targetingStart.transform.position).normalized;
			}
		}
		else
		{
			vDir = (aTargetingPoint - vFirePosi).normalized;
		}

		Vector3 rayCastStart = vFirePosi;
		Vector3 rayCastEnd = rayCastStart;
		rayCastEnd += vDir * aRange;

		RaycastHit raycastHit;
		// Casts from the muzzle to full range, ignoring objects of the owner's faction.
		bool raycast = PhysicsExtension.RaycastIgnoreFaction(rayCastStart, rayCastEnd, FactionProvider.GetFaction(aOwner), out raycastHit, false);
		if (raycast == true)
		{
			// The range is shortened to half a unit before the hit, so the tracer stops just short
			// of the surface. For example, a range of 100 with a hit at 20.3 becomes 19.8. A hit
			// closer than half a unit leaves the range unchanged.
			float distanceFromCamera = (raycastHit.point - rayCastStart).magnitude - 0.5f;
			if (distanceFromCamera < aRange && distanceFromCamera > 0)
			{
				aRange = distanceFromCamera;
			}
		}

		//calc round to fire
		int roundsToFire = aMaxShots;
		// A cone of zero always fires exactly one round whatever the maximum. Otherwise the
		// maximum is used, and zero or a negative maximum fires nothing.
		if (aConeAngle == 0.0f)
		{
			roundsToFire = 1; //stop our of control firing
		}

		Quaternion quatFromForward = Vector3Extensions.AlignToDir(vDir);
		while (roundsToFire-- > 0)
		{
			//get new random angle
			Vector3 vAngles = quatFromForward.eulerAngles;
			// Each round adds its own random pitch and yaw within plus or minus half the cone to
			// the base direction. For example, a cone of 10 gives up to 5 degrees either way, and
			// roll is never changed.
			float shootAngle = aConeAngle * 0.5f;
			vAngles += new Vector3(Random.Range(-shootAngle, shootAngle), Random.Range(-shootAngle, shootAngle), 0.0f);
			Quaternion quatFromForward_Local = new Quaternion();
			quatFromForward_Local.eulerAngles = vAngles;

			//so launch from launch point based on that new angle
			Projectile.LaunchTracerNoTarget(aOwner, aProjectilePrefab, vFirePosi, quatFromForward_Local, aRange, aId, true, raycast, aProjectileVFXPrefab, aProjectileVFXAdditions, aImpactVFXPrefab, 
											aImpactVFXAdditions, null, null, aImpactDecal, aImpactDecalAdditions);
		}
	}

	public float GetLastHealthAdjustmentDealt(int aEffectIndex, bool aTarget)
	{
		Logging.Logger.Error(GameLog.MODULES, "ModuleController GetLastHealthAdjustmentDealt - this is currently not implemented on the client.  If it's required it can be implemented.");
		return 0.0f;
	}

	public float GetLastHealthAjustmentReceived(int aEffectIndex, bool aTarget)
	{
		Logging.Logger.Error(GameLog.MODULES, "ModuleController GetLastHealthAjustmentReceived - this is currently not implemented on the client.  If it's required it can be implemented.");
		return 0.0f;
	}

	/// <summary>
	/// Ignores any penetrator that carries a Projectile in its children or its parents, then acts
	/// only while the state is active.
	/// </summary>
	public void ActivationProximityBreach(ModuleEffectState aState, GameObject aPenetrator)
	{

		// Do not trigger this by projectiles.
		Projectile hitBullet = aPenetrator.GetComponentInChildren<Projectile>();
		if (hitBullet)
		{
			return;
		}
		hitBullet = GameObjectExtensions.GetComponentInParents<Projectile>(aPenetrator);
		if (hitBullet)
		{
			return;
		}

		if (DebugMediumOrHigher())
		{
			if (uLink.NetworkView.Get(this.gameObject) != null)
			{
				Logging.Logger.Info(GameLog.MODULES, "ModuleControllerClient ActivationProximityBreach called ViewID: " + uLink.NetworkView.Get(this.gameObject).viewID.ToString() + " GameObject: " + this.gameObject.ToString());
			}
			else
			{
				Logging.Logger.Info(GameLog.MODULES, "ModuleControllerClient ActivationProximityBreach called GameObject: " + this.gameObject.ToString());
			}
			Logging.Logger.Info(GameLog.MODULES, "penetrator: " + aPenetrator.ToString());
		}

		if (aState.m_Active == true)
		{
			if (DebugMediumOrHigher())
			{
				Logging.Logger.Info(GameLog.MODULES, "Filter: " + aState.m_Effect.m_ProximityData.m_Filter.ToString() + " DestroyOnBreach: " + aState.m_Effect.m_ProximityData.m_DestroyOnBreach.ToString());
			}
			bool bPassFilter = true;
			switch (aState.m_Effect.m_ProximityData.m_Filter)
			{
				// The Source filter passes when the penetrator or its direct parent is the state's
				// source; objects deeper in the hierarchy do not count.
				case ModuleEffect.ProximityData.FilterType.Source:
					bPassFilter = false;
					if (aState.m_Source == aPenetrator)
					{
						bPassFilter = true;
					}
					else if (aPenetrator.transform.parent != null)
					{
						if (aState.m_Source == aPenetrator.transform.parent.gameObject)
						{
							bPassFilter = true;
						}
					}
					break;
				// Allies passes on the same faction as the source and Enemies on a different one;
				// any other filter type passes everything.
				case ModuleEffect.ProximityData.FilterType.Allies:
					Faction sourceFaction = FactionProvider.GetFaction(aState.m_Source);
					Faction penetratorFaction = FactionProvider.GetFaction(aPenetrator);

					if (sourceFaction != penetratorFaction)
					{
						bPassFilter = false;
					}
					break;
				case ModuleEffect.ProximityData.FilterType.Enemies:
					Faction sourceFaction2 = FactionProvider.GetFaction(aState.m_Source);
					Faction penetratorFaction2 = FactionProvider.GetFaction(aPenetrator);

					if (sourceFaction2 == penetratorFaction2)
					{
						bPassFilter = false;
					}
					break;
				default:
					break;
			}

			if (DebugMediumOrHigher())
			{
				Logging.Logger.Info(GameLog.MODULES, "bPassFilter: " + bPassFilter.ToString() + " m_Affector: " + aState.m_Effect.m_Affector.ToString());
			}

			if (bPassFilter == true)
			{
				// A non-area controller raises the proximity trigger itself. An area forwards the
				// trigger to the controller on its area source, and does so only when that source
				// has a network view; otherwise the breach is dropped.
				if (m_IsArea == false)
				{
					TriggerRPC(ModuleEffect.TriggerType.OnEnterProximity, aState.m_ModuleGuid, aState.m_InternalGroupIndex, aState.m_InternalIndex);
				}
				else
				{
					if (m_AreaSource != null)
					{
						if (uLink.NetworkView.Get(m_AreaSource) != null)
						{
							ModuleController sourceMC = m_AreaSource.GetComponent<ModuleController>();
							if (sourceMC)
							{
								sourceMC.TriggerAreaRPC(ModuleEffect.TriggerType.OnEnterProximity, aState.m_ModuleGuid, aState.m_InternalGroupIndex, aState.m_InternalIndex);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// New one-shot entries start visible; the world-point flag defaults to false for callers that
	/// attach the effect to this object.
	/// </summary>
	private void AddOneShotVFXToList(VisualEffect aVFXScript, bool aWorldPoint = false)
	{
		OneShotVFX data = new OneShotVFX();
		data.m_VFX = aVFXScript;
		data.m_WorldPoint = aWorldPoint;
		data.m_Visible = true;

		m_OneShotVFXList.Add(data);
	}

	/// <summary>
	/// Consumes the first prevent-incoming-damage effect whose generated name matches the given
	/// string. The stack size is saved as the size on removal before it is zeroed, and the state is
	/// marked inactive. Later effects with the same name are left untouched.
	/// </summary>
	[RPC]
	private void PreventIncomingDamageUsedUp(string aEffectName)
	{
		for (int i=0; i<m_Effects.Count; ++i)
		{
			if (m_Effects[i].m_Effect.m_EffectName == ModuleEffect.EffectName.Output_PreventXIncomingDamage && EffectNameGenerator(m_Effects[i]) == aEffectName)
			{
				m_Effects[i].m_Active = false;
				m_Effects[i].m_StackSizeOnRemoval = m_Effects[i].m_CurrentStackSize;
				m_Effects[i].m_CurrentStackSize = 0;
				break;
			}
		}
	}

	/// <summary>
	/// The setter treats any value below 0.001, negatives included, as stopped. For example, 0.0005
	/// and -2 both store 0.0.
	/// </summary>
	public float CurrentSpeed
	{
		get { return m_CurrentSpeed; }
		set 
		{ 
			m_CurrentSpeed = value;
			if (m_CurrentSpeed < 0.001f)
				m_CurrentSpeed = 0.0f;
		}
	}

	public bool IsGrounded 
	{
		get { return m_Grounded; }
		set { m_Grounded = value; }
	}

	public bool InRobotForm
	{
		get { return m_InRobotForm; }
		set { m_InRobotForm = value; }
	}

	public float AimY
	{
		get { return m_AimY; }
		set { m_AimY = value; }
	}

	/// <summary>
	/// Returns the current value and then increments it, so the first call yields the starting
	/// value of m_IndependentIndex.
	/// </summary>
	private int GetNextIndependentIndex()
	{
		return m_IndependentIndex++;
	}

	/// <summary>
	/// True for every level except None.
	/// </summary>
	private bool DebugBasicOrHigher()
	{
		if (m_DebugLevel != DebugLevel.None)
		{
			return true;
		}
		
		return false;
	}
	
	private bool DebugMediumOrHigher()
	{
		if (m_DebugLevel == DebugLevel.Medium || m_DebugLevel == DebugLevel.Detailed)
		{
			return true;
		}
		
		return false;
	}
	
	private bool DebugDetailed()
	{
		if (m_DebugLevel == DebugLevel.Detailed)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Maps each modifier kind to the handler that applies it. It runs only from the guarded block
	/// in Start, so each key is added once per controller.
	/// </summary>
	private void RegisterEffectModifierHandlers()
	{
		m_EffectModifierHandlers.Add(ModuleEffect.EffectModifierCategory.Modifier.ScaleByDamageDone, new HandleModifier(HandleScaleByDamageDone));
		m_EffectModifierHandlers.Add(ModuleEffect.EffectModifierCategory.Modifier.ScaleByDamageReceived, new HandleModifier(HandleScaleByDamageReceived));
		m_EffectModifierHandlers.Add(ModuleEffect.EffectModifierCategory.Modifier.ScaleByDistance, new HandleModifier(HandleScaleByDistance));
		m_EffectModifierHandlers.Add(ModuleEffect.EffectModifierCategory.Modifier.ScaleByEffectsOnTarget, new HandleModifier(HandleScaleByEffectsOnTarget));
		m_EffectModifierHandlers.Add(ModuleEffect.EffectModifierCategory.Modifier.ScaleByEffectsOnUser, new HandleModifier(HandleScaleByEffectsOnUser));
		m_EffectModifierHandlers.Add(ModuleEffect.EffectModifierCategory.Modifier.ScaleByEffectsOnSource, new HandleModifier(HandleScaleByEffectsOnSource));
		m_EffectModifierHandlers.Add(ModuleEffect.EffectModifierCategory.Modifier.ScaleByEntities, new HandleModifier(HandleScaleByEntities));
		m_EffectModifierHandlers.Add(ModuleEffect.EffectModifierCategory.Modifier.ScaleByHealingDone, new HandleModifier(HandleScaleByHealingDone));
		
		m_EffectModifierHandlers.Add(ModuleEffect.EffectModifierCategory.Modifier.ScaleIfMoving, new HandleModifier(HandleScaleIfMoving));
		m_EffectModifierHandlers.Add(ModuleEffect.EffectModifierCategory.Modifier.ScaleIfStationary, new HandleModifier(HandleScaleIfStationary));
		m_EffectModifierHandlers.Add(ModuleEffect.EffectModifierCategory.Modifier.ScaleBySpeed, new HandleModifier(HandleScaleBySpeed));

		m_EffectModifierHandlers.Add(ModuleEffect.EffectModifierCategory.Modifier.ScaleByDamageReceivedBySource, new HandleModifier(HandleScaleByDamageReceivedBySource));
		m_EffectModifierHandlers.Add(ModuleEffect.EffectModifierCategory.Modifier.ScaleByDamageDoneBySource, new HandleModifier(HandleScaleByDamageDoneBySource));
		m_EffectModifierHandlers.Add(ModuleEffect.EffectModifierCategory.Modifier.ScaleByDamageDoneMatchingUid, new HandleModifier(HandleScaleByDamageDoneMatchingUid));
		m_EffectModifierHandlers.Add(ModuleEffect.EffectModifierCategory.Modifier.ScaleByDamageReceivedMatchingUid, new HandleModifier(HandleScaleByDamageReceivedMatchingUid));
		m_EffectModifierHandlers.Add(ModuleEffect.EffectModifierCategory.Modifier.ScaleByHealingDoneMatchingUid, new HandleModifier(HandleScaleByHealingDoneMatchingUid));
		m_EffectModifierHandlers.Add(ModuleEffect.EffectModifierCategory.Modifier.ScaleByDamageReceivedBySourceMatchingUid, new HandleModifier(HandleScaleByDamageReceivedBySourceMatchingUid));
		m_EffectModifierHandlers.Add(ModuleEffect.EffectModifierCategory.Modifier.ScaleByDamageDoneBySourceMatchingUid, new HandleModifier(HandleScaleByDamageDoneBySourceMatchingUid));
		
		m_EffectModifierHandlers.Add(ModuleEffect.EffectModifierCategory.Modifier.ScaleByEffectsOnUserFromSelf, new HandleModifier(HandleScaleByEffectsOnUserFromSelf));
		m_EffectModifierHandlers.Add(ModuleEffect.EffectModifierCategory.Modifier.ScaleByEffectsOnSourceFromSelf, new HandleModifier(HandleScaleByEffectsOnSourceFromSelf));
	}

	private void Start()
	{
        // The guard lets Initialise run setup early; Unity's own later Start call then does
        // nothing, and the reverse order is also safe.
        if (!m_Initialised)
        {
            RegisterEffectModifierHandlers();
            if (DebugDetailed())
            {
                Logging.Logger.Info(GameLog.MODULES, "ModuleController Start - Initialising");
            }
            
			// try to find components for this object (and parents).
			m_HealthComponent = GameObjectExtensions.GetComponentInParents<HealthComponent>(gameObject); // only used if part of the robot vitals and dependent on setting in the scene
			
			if (DebugDetailed())
			{
				if (m_HealthComponent)
				{
					Logging.Logger.Info(GameLog.MODULES, "ModuleController Start - m_HealthComponent found.");
				}
				else
				{
					Logging.Logger.Info(GameLog.MODULES, "ModuleController Start - m_HealthComponent is null");
				}
			}
			
			// When no MultiPointRaycast exists on this object or its parents, one is added to this
			// object, so later code always has one.
			m_MultiPointRaycast = GameObjectExtensions.GetComponentInParents<MultiPointRaycast>(gameObject);
			if(m_MultiPointRaycast == null)
				m_MultiPointRaycast = gameObject.AddComponent<MultiPointRaycast>();

			if (DebugDetailed())
			{
				if (m_MultiPointRaycast)
				{
					Logging.Logger.Info(GameLog.MODULES, "ModuleController Start - MultiPointRaycast found.");
				}
				else
				{
					Logging.Logger.Info(GameLog.MODULES, "ModuleController Start - MultiPointRaycast is null");
				}
			}
			
			// this is OPTIONAL - ModuleController can run without it
			m_CombatEffect = gameObject.GetComponent<CombatEffect>(); // NOT looking in parents.

			if (m_CombatEffect == null && m_IsArea == false)
			{
				Logging.Logger.InfoConcat(GameLog.MODULES, "ModuleController: could not find CombatEffect component on: ", gameObject);
			}

			// _Start runs after the components above are found and before the proxy HUD lookup and
			// the initialised flag are set.
			_Start();

			m_ProxyHUDComponent = GetComponent<ProxyHUDComponent>();
			
			m_Initialised = true;
        }
	}

    /// <summary>
    /// Lets other code force setup before Unity calls Start; after the first run it only logs.
    /// </summary>
    public void Initialise()
    {
		if (DebugDetailed())
		{
			Logging.Logger.Info(GameLog.MODULES, "ModuleController Initialise - m_Initialised: " + m_Initialised);
		}
		
        if (!m_Initialised)
        {
            Start();
			
        }
    }

    private void OnDestroy()
    {
		// Runs _OnDestroy first, then destroys each associated area object that still exists.
		// Unity completes these destroys later, at the end of the frame, and the list is emptied
		// straight away.
		_OnDestroy();

		for (int i=m_AssociatedAreas.Count - 1; i>=0; --i)
		{
			if (m_AssociatedAreas[i] != null)
			{
				Destroy(m_AssociatedAreas[i]);
			}
		}
		
		m_AssociatedAreas.Clear();
    }
}

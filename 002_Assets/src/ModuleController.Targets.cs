/*
 * Handles four jobs for a module controller: merging repeated effect applications, removing spent
 * effects, switching targets with a backup and restore, and gathering area targets.
 * CheckStackingStatus tells the caller whether an application needs a new ModuleEffectState or was
 * merged into an existing one in m_Effects. ProcessRemoveList later drops the states whose stack
 * size has fallen to zero. SetTarget, BackupAndOverrideTarget and RestoreTargetFromBackup share
 * m_Target, m_TargetModuleController, m_BackupTargetViewID and m_WaitingForBackupTargetRestore.
 * For area targets, ProcessListForTargets turns an effect state into origin, shape and faction
 * values, then its overload filters tagged objects and sorts m_AreaTargetList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Jboy;
using Logging;

public partial class ModuleController : MonoBehaviour
{
	/// <summary>
	/// Returns true when the caller should treat the application as new, and false when it matched
	/// an existing state and was merged into that state in place. A match needs the same guid,
	/// group index, internal index and special index, and also the same source when the effect is
	/// source dependent.
	/// </summary>
	private bool CheckStackingStatus(int nGuid, int nSpecialIndex, int nInternalGroupIndex, int nInternalIndex, ModuleEffect e, GameObject source)
	{
		// Independent effects never merge, so every application gets its own state and m_Effects
		// is not scanned.
		if (e.m_StackType == ModuleEffect.StackType.Independent)
		{
			if (DebugDetailed())
			{
				if (uLink.NetworkView.Get(gameObject) != null)
				{
			    	Logger.Info(GameLog.MODULES, "ModuleController CheckStackingStatus - stack is independent: " + (WelreLia.Ability_Effects)nGuid + "(0x" + nGuid.ToString("X") + "). " +
							"nSpecialIndex: " + nSpecialIndex + 
							" InternalIndex: " + nInternalIndex + 
							" ViewID: " + uLink.NetworkView.Get(gameObject).viewID + " GameObject: " + gameObject);
				}
				else
				{
			    	Logger.Info(GameLog.MODULES, "ModuleController CheckStackingStatus - stack is independent: " + (WelreLia.Ability_Effects)nGuid + "(0x" + nGuid.ToString("X") + "). " +
							"nSpecialIndex: " + nSpecialIndex + 
							" InternalIndex: " + nInternalIndex + 
							" GameObject: " + gameObject);
				}
			}
			return true;
		}
		foreach(ModuleEffectState ms in m_Effects)
		{
			// The method returns on the first state that fully matches, so it never touches more
			// than one state.
			if (ms.m_ModuleGuid == nGuid && ms.m_InternalGroupIndex == nInternalGroupIndex && ms.m_InternalIndex == nInternalIndex && ms.m_SpecialIndex == nSpecialIndex)
			{
				// For a source-dependent effect, a state from a different source GameObject does
				// not match, and the scan goes on to the next state.
				if (!e.m_StackSourceDependent || source == ms.m_Source)
				{
					if (e.m_StackType == ModuleEffect.StackType.Refresh)
					{
						// Refresh can only extend a state, and only an active one. Remaining 3s
						// with a new duration of 5s sets both durations to 5. Remaining 6s with a
						// new duration of 5s leaves the state as it is.
						if (ms.m_Active && e.m_Duration[nSpecialIndex] >= ms.m_RemainingDuration)
						{
							ms.m_OriginalDuration = ms.m_RemainingDuration = e.m_Duration[nSpecialIndex];
						}
						
						if (DebugDetailed())
						{
							if (uLink.NetworkView.Get(gameObject) != null)
							{
					    		Logger.Info(GameLog.MODULES, "ModuleController CheckStackingStatus - stack is refresh: " + (WelreLia.Ability_Effects)nGuid + "(0x" + nGuid.ToString("X") + "). " +
								"nSpecialIndex: " + nSpecialIndex + 
								" InternalIndex: " + nInternalIndex + 
								" ViewID: " + uLink.NetworkView.Get(gameObject).viewID + " GameObject: " + gameObject);
							}
							else
							{
					    		Logger.Info(GameLog.MODULES, "ModuleController CheckStackingStatus - stack is refresh: " + (WelreLia.Ability_Effects)nGuid + "(0x" + nGuid.ToString("X") + "). " +
								"nSpecialIndex: " + nSpecialIndex + 
								" InternalIndex: " + nInternalIndex + 
								" GameObject: " + gameObject);
							}
						}
					}
					else if (e.m_StackType == ModuleEffect.StackType.Stack)
					{
						// The stack amount is a float, and 0.1 is added before truncating so a
						// value such as 0.9999 still counts as 1. With stack 2, amount 1 and max 3
						// the result is 3, and later applications stay at 3. The match condition
						// makes ms.m_SpecialIndex equal to nSpecialIndex.
						ms.m_CurrentStackSize = Mathf.Min(ms.m_CurrentStackSize + (int)(e.m_StackAmount[ms.m_SpecialIndex] + 0.1f), e.m_MaxStackSize);
						// Every stacked application also resets both durations to the full
						// duration for this special index.
						ms.m_OriginalDuration = ms.m_RemainingDuration = e.m_Duration[nSpecialIndex];
						
						// When the tick rate is larger than the duration, effects triggered on
						// activation or on impact are processed again right away through
						// ProcessEffect. Other trigger types get only the stack and duration
						// update.
						if (ms.m_Effect.m_TickRate > ms.m_Effect.m_Duration[ms.m_SpecialIndex])
						{
							switch(ms.m_Effect.m_Trigger)
							{
								case ModuleEffect.TriggerType.OnActivation:
								case ModuleEffect.TriggerType.OnImpact:
				                    {
										if (DebugDetailed())
										{
											Logger.Info(GameLog.MODULES, "ModuleController CheckStackingStatus - calling ProcessEffect");
										}
										ProcessEffect(ms);
					                }
									break;
							}
						}

						if (DebugDetailed())
						{
							if (uLink.NetworkView.Get(gameObject) != null)
							{
								Logger.Info(GameLog.MODULES, "ModuleController CheckStackingStatus - stack is stack: " + (WelreLia.Ability_Effects)nGuid + "(0x" + nGuid.ToString("X") + "). " +
									"nSpecialIndex: " + nSpecialIndex + 
									" InternalIndex: " + nInternalIndex + 
									" ViewID: " + uLink.NetworkView.Get(gameObject).viewID + " GameObject: " + gameObject);
							}
							else
							{
								Logger.Info(GameLog.MODULES, "ModuleController CheckStackingStatus - stack is stack: " + (WelreLia.Ability_Effects)nGuid + "(0x" + nGuid.ToString("X") + "). " +
									"nSpecialIndex: " + nSpecialIndex + 
									" InternalIndex: " + nInternalIndex + 
									" GameObject: " + gameObject);
							}
						}
					}
					// A match always returns false, including stack types other than Refresh and
					// Stack, which leave the matched state unchanged.
					return false;
				}
			}
		}
		if (DebugDetailed())
		{
			if (uLink.NetworkView.Get(gameObject) != null)
			{
				Logger.Info(GameLog.MODULES, "ModuleController CheckStackingStatus - none found: " + (WelreLia.Ability_Effects)nGuid + "(0x" + nGuid.ToString("X") + "). " +
							"nSpecialIndex: " + nSpecialIndex + 
							" InternalIndex: " + nInternalIndex + 
							" ViewID: " + uLink.NetworkView.Get(gameObject).viewID + " GameObject: " + gameObject);
			}
			else
			{
				Logger.Info(GameLog.MODULES, "ModuleController CheckStackingStatus - none found: " + (WelreLia.Ability_Effects)nGuid + "(0x" + nGuid.ToString("X") + "). " +
							"nSpecialIndex: " + nSpecialIndex + 
							" InternalIndex: " + nInternalIndex + 
							" GameObject: " + gameObject);
			}
		}
		// Nothing matched, so the caller goes on to create a new state.
		return true;
	}
	
	/// <summary>
	/// Works in two passes: it first collects states with a stack size of zero or less, then
	/// removes them. Collecting first keeps m_Effects unchanged while it is walked by index. Null
	/// entries are skipped and stay in the list.
	/// </summary>
	private void ProcessRemoveList()
	{
		// The whole collect-and-remove sequence runs while holding m_EffectRemoveListLock.
		lock(m_EffectRemoveListLock)
		{
			List<ModuleEffectState> effectRemoveList = new List<ModuleEffectState>();
			int nCount2 = m_Effects.Count;
			for(int i = 0; i < nCount2; ++i)
			{
				if (m_Effects[i] != null)
				{
					if (m_Effects[i].m_CurrentStackSize <= 0)
					{
			            effectRemoveList.Add(m_Effects[i]);
					}
				}
			}
			
			int nToRemove = effectRemoveList.Count;
			for(int i = 0; i < nToRemove; ++i)
			{
				if (i >= effectRemoveList.Count)
				{
					Logger.Error(GameLog.MODULES, "ModuleController ProcessRemoveList - i: " + i + " nToRemove: " + nToRemove + " effectRemoveList.Count: " + effectRemoveList.Count + " this shouldn't be possible");
				}
				ModuleEffectState ms = effectRemoveList[i];
				// A collected state that is no longer in m_Effects when its turn comes is skipped
				// rather than removed a second time.
				if (m_Effects.Contains(ms))
				{
					if (DebugBasicOrHigher())
					{
						if (uLink.NetworkView.Get(gameObject) != null)
						{
					    	Logger.Info(GameLog.MODULES, "ModuleController ProcessRemoveList - removing: " + (WelreLia.Ability_Effects)ms.m_ModuleGuid + "(0x" + ms.m_ModuleGuid.ToString("X") + "). ViewID: " + uLink.NetworkView.Get(gameObject).viewID + " GameObject: " + gameObject +
										" Time: " + Time.time + " m_InternalGroupIndex: " + ms.m_InternalGroupIndex + " m_InternalIndex: " + ms.m_InternalIndex);
						}
						else
						{
					    	Logger.Info(GameLog.MODULES, "ModuleController ProcessRemoveList - removing: " + (WelreLia.Ability_Effects)ms.m_ModuleGuid + "(0x" + ms.m_ModuleGuid.ToString("X") + "). GameObject: " + gameObject +
										" Time: " + Time.time + " m_InternalGroupIndex: " + ms.m_InternalGroupIndex + " m_InternalIndex: " + ms.m_InternalIndex);
						}
					}
					// RemoveEffect runs while the state is still in m_Effects. The guid, hitmark
					// and source controller are read before m_Effects.Remove, so the calls that
					// follow still have these values after the state has left the list.
					int nGuid = ms.m_ModuleGuid;
			        RemoveEffect(ms, true);
					ModuleEffectGroup.ModuleHitmark hitmark = ms.m_Group.m_Hitmark;
					ModuleController source = ms.m_SourceModuleController;
					m_Effects.Remove(ms);
					
					// The hitmark handler is called only for groups whose hitmark is not None.
					if (hitmark != ModuleEffectGroup.ModuleHitmark.None)
					{
						HandleEffectWithHitmarkRemoved(hitmark);
					}
	                PostRemoveEffect(nGuid, source);
				}
			}
			effectRemoveList.Clear();
		}
	}
	
	/// <summary>
	/// Turns a view ID into m_Target and m_TargetModuleController, and an unassigned ID clears
	/// both. While a restore is pending, the live target is left alone and only
	/// m_BackupTargetViewID changes, so the restore applies the latest ID.
	/// </summary>
	public void
	SetTarget(uLink.NetworkViewID target)
	{
		if (DebugMediumOrHigher())
		{
			if (uLink.NetworkView.Get(gameObject) != null)
			{
				Logger.Info(GameLog.MODULES, "ModuleController SetTarget: " + target +
							" ViewID: " + uLink.NetworkView.Get(gameObject).viewID + " GameObject: " + gameObject +
							" Time: " + Time.time + " m_WaitingForBackupTargetRestore: " + m_WaitingForBackupTargetRestore);
			}
			else
			{
				Logger.Info(GameLog.MODULES, "ModuleController SetTarget: " + target +
							" GameObject: " + gameObject +
							" Time: " + Time.time + " m_WaitingForBackupTargetRestore: " + m_WaitingForBackupTargetRestore);
			}
		}
		
		if (!m_WaitingForBackupTargetRestore)
		{
			if (target == uLink.NetworkViewID.unassigned)
			{
				m_Target = null;
				m_TargetModuleController = null;
			}
			else
			{
				// If no view is found for the ID, the previous target and its controller stay in
				// place.
				uLink.NetworkView netViewTarget = uLink.NetworkView.Find(target);
				if (netViewTarget != null)
				{
					m_Target = netViewTarget.gameObject;
					m_TargetModuleController = netViewTarget.gameObject.GetComponent<ModuleController>();
				}
			}
		}
		
		// Always written. When no restore is pending it matches the current target, and while one
		// is pending it is the ID that RestoreTargetFromBackup will apply.
		m_BackupTargetViewID = target;
	}
	
	/// <summary>
	/// Saves the current target's view ID, applies the override, then sets the waiting flag so
	/// later SetTarget calls only change the backup. If a restore is already pending when this is
	/// called, SetTarget does not apply the override and m_Target stays unchanged.
	/// </summary>
	public void
	BackupAndOverrideTarget(uLink.NetworkViewID target)
	{
		if (DebugMediumOrHigher())
		{
			if (uLink.NetworkView.Get(gameObject) != null)
			{
				Logger.Info(GameLog.MODULES, "ModuleController BackupAndOverrideTarget: " + target +
							" ViewID: " + uLink.NetworkView.Get(gameObject).viewID + " GameObject: " + gameObject +
							" Time: " + Time.time + " m_WaitingForBackupTargetRestore: " + m_WaitingForBackupTargetRestore);
			}
			else
			{
				Logger.Info(GameLog.MODULES, "ModuleController BackupAndOverrideTarget: " + target +
							" GameObject: " + gameObject +
							" Time: " + Time.time + " m_WaitingForBackupTargetRestore: " + m_WaitingForBackupTargetRestore);
			}
		}
		
		uLink.NetworkViewID backupTargetViewID = uLink.NetworkViewID.unassigned;
		// With no current target, or a target that has no network view, the backup is unassigned,
		// so a later restore clears the target.
		if (m_Target && uLink.NetworkView.Get(m_Target))
		{
			backupTargetViewID = uLink.NetworkView.Get(m_Target).viewID;
		}
		SetTarget(target);
		
		m_WaitingForBackupTargetRestore = true;
		// This replaces the override ID that SetTarget just stored with the target that was
		// current before the override.
		m_BackupTargetViewID = backupTargetViewID;
	}
	
	public void
	RestoreTargetFromBackup()
	{
		if (DebugMediumOrHigher())
		{
			if (uLink.NetworkView.Get(gameObject) != null)
			{
				Logger.Info(GameLog.MODULES, "ModuleController RestoreTargetFromBackup: " + m_BackupTargetViewID +
							" ViewID: " + uLink.NetworkView.Get(gameObject).viewID + " GameObject: " + gameObject +
							" Time: " + Time.time);
			}
			else
			{
				Logger.Info(GameLog.MODULES, "ModuleController RestoreTargetFromBackup: " + m_BackupTargetViewID +
							" GameObject: " + gameObject +
							" Time: " + Time.time);
			}
		}
		// The flag must be cleared before calling SetTarget. In the other order SetTarget would
		// only rewrite the backup and the target would never be restored.
		m_WaitingForBackupTargetRestore = false;
		SetTarget(m_BackupTargetViewID);
	}

    public int ActiveEffectCount()
    {
        return m_Effects.Count;
    }
	
	public int AssociatedAreasCount()
	{
		return m_AssociatedAreas.Count;
	}
	
	/// <summary>
	/// Comparison used by List.Sort. It is negative when left is nearer to vPosition, which gives
	/// nearest-first order; equal distances return 0.
	/// </summary>
	static private int Closest
    (
		GameObject left,
		GameObject right,
		Vector3 vPosition 
	)
	{
		float lhs = (vPosition - left.transform.position).magnitude;
		float rhs = (vPosition - right.transform.position).magnitude;
		return lhs.CompareTo(rhs);
	}
	
	/// <summary>
	/// Builds the query values from an effect state. The origin starts at ms.m_ImpactPosition and
	/// moves to this object's body when the effect has a duration, when it is chained and not
	/// triggered on impact, or when scaling by entities.
	/// </summary>
	private void ProcessListForTargets(string sName, ModuleEffectState ms, bool bScaleByEntities = false)
	{
		Vector3 vPosition = ms.m_ImpactPosition;
		// Example: an impact-triggered effect with zero duration and no entity scaling uses the
		// impact position unchanged.
		if (ms.m_OriginalDuration > 0.0f || (ms.m_Effect.m_ChainReference != 0 && ms.m_Effect.m_Trigger != ModuleEffect.TriggerType.OnImpact) || bScaleByEntities)
		{
			vPosition = gameObject.transform.position;
			// Body offsets: a Player uses its enabled CharacterController centre, or else its
			// enabled BoxCollider centre. An NPC uses only the CharacterController. Any other
			// object with a collider takes the absolute bounds centre, and an object without one
			// is raised one unit.
			if (gameObject.tag == "Player")
			{
				CharacterController cc = gameObject.GetComponent<CharacterController>();
				if (cc && cc.enabled)
				{
					vPosition += cc.center;
				}
				else
				{
					BoxCollider bc = gameObject.GetComponent<BoxCollider>();
					if (bc && bc.enabled)
					{
						vPosition += bc.center;
					}
				}
			}
			else if (gameObject.tag == "NPC")
			{
				CharacterController cc = gameObject.GetComponent<CharacterController>();
				if (cc && cc.enabled)
				{
					vPosition += cc.center;
				}
			}
			else if (gameObject.collider != null)
			{
				vPosition = gameObject.collider.bounds.center;
			}
			else
			{
				vPosition += Vector3.up * 1.0f;
			}
		}
		
		// The entity-scaling path sets only the radius, so range and cone angle stay 1 there. The
		// area type stays Sphere, so only the radius matters on that path.
		float fRadius = 1.0f;
		float fRange = 1.0f;
		float fConeAngle = 1.0f;
		ModuleEffect.AreaCategory.TargetSelection targetSelection = ModuleEffect.AreaCategory.TargetSelection.All;
		ModuleEffect.AreaCategory.AreaType areaType = ModuleEffect.AreaCategory.AreaType.Sphere;
		Faction sourceFaction = Faction.UNKNOWN;
		bool disableRaycast = false;
		
		if (bScaleByEntities)
		{
			fRadius = ms.m_Effect.m_EffectModifierCategoryData.m_EntityRadius;
			disableRaycast = ms.m_Effect.m_EffectModifierCategoryData.m_DisableRaycast;
			// Faction source, in order: the effect's source, then the area faction when this
			// controller is an area, then this object itself.
			if (ms.m_Source || m_IsArea)
			{
				if (ms.m_Source)
				{
			    	sourceFaction = FactionProvider.GetFaction(ms.m_Source, true);
				}
				else if (m_IsArea)
				{
					sourceFaction = m_AreaFaction;
				}
				
			}
			else
			{
			    sourceFaction = FactionProvider.GetFaction(gameObject, true);
			}
			// NPCs maps to All, and no other filter is added for it in this method. Any entity
			// type not listed here also leaves All.
			switch(ms.m_Effect.m_EffectModifierCategoryData.m_EntityType)
			{
				case ModuleEffect.EntityType.All:
				{
					targetSelection = ModuleEffect.AreaCategory.TargetSelection.All;
				}
				break;
				case ModuleEffect.EntityType.NPCs:
				{
					targetSelection = ModuleEffect.AreaCategory.TargetSelection.All;
				}
				break;
				case ModuleEffect.EntityType.Allies:
				{
					targetSelection = ModuleEffect.AreaCategory.TargetSelection.Allies;
				}
				break;
				case ModuleEffect.EntityType.Enemies:
				{
					targetSelection = ModuleEffect.AreaCategory.TargetSelection.Enemies;
				}
				break;
			}
		}
		else
		{
			// Without entity scaling, every shape value comes from the effect's area category
			// data.
			fRadius = ms.m_Effect.m_AreaCategoryData.m_Radius;
			fRange = ms.m_Effect.m_AreaCategoryData.m_HeightOrRange;
			fConeAngle = ms.m_Effect.m_AreaCategoryData.m_ConeAngle;
			targetSelection = ms.m_Effect.m_AreaCategoryData.m_TargetSelection;
			areaType = ms.m_Effect.m_AreaCategoryData.m_AreaType;
			if (ms.m_Source)
			{
		    	sourceFaction = FactionProvider.GetFaction(ms.m_Source, true);
			}
			else if (m_IsArea)
			{
				sourceFaction = m_AreaFaction;
			}
			else
			{
			    sourceFaction = FactionProvider.GetFaction(gameObject, true);
			}
			disableRaycast = ms.m_Effect.m_AreaCategoryData.m_DisableRaycast;
		}
		
		if (DebugMediumOrHigher())
		{
			if (uLink.NetworkView.Get(gameObject) != null)
			{
		    	Logger.Info(GameLog.MODULES, "ModuleController ProcessListForTargets: " + sName + " " + (WelreLia.Ability_Effects)ms.m_ModuleGuid + "(0x" + ms.m_ModuleGuid.ToString("X") + "). m_InternalGroupIndex: " + ms.m_InternalGroupIndex + " m_InternalIndex: " + ms.m_InternalIndex +
							" ViewID: " + uLink.NetworkView.Get(gameObject).viewID + " GameObject: " + gameObject);
			}
			else
			{
		    	Logger.Info(GameLog.MODULES, "ModuleController ProcessListForTargets: " + sName + " " + (WelreLia.Ability_Effects)ms.m_ModuleGuid + "(0x" + ms.m_ModuleGuid.ToString("X") + "). m_InternalGroupIndex: " + ms.m_InternalGroupIndex + " m_InternalIndex: " + ms.m_InternalIndex +
							" GameObject: " + gameObject);
			}
			Logger.Info(GameLog.MODULES, "bScaleByEntities: " + bScaleByEntities + " vPosition: " + vPosition + " areaType: " + areaType + " targetSelection: " + targetSelection + " fRadius: " + fRadius + " fRange: " + fRange + " fConeAngle: " + fConeAngle + " sourceFaction: " + sourceFaction + " bDisableRaycast: " + disableRaycast);
		}
		
		// The ignore tags always come from the area category data, even on the entity-scaling
		// path.
		ProcessListForTargets(
			sName,
			targetSelection,
			areaType,
			sourceFaction,
			fRadius,
			fRange,
			fConeAngle,
			disableRaycast,
			vPosition,
			ms.m_Source,
			ms.m_Effect.m_AreaCategoryData.m_IgnoreResultsWithTags
		);
	}
	
	/// <summary>
	/// Finds active objects tagged sName and drops any that carry a BoxCollider. It keeps objects
	/// inside the chosen shape, filters them by target selection, and passes each one left to
	/// DoChecksAndAddToAreaTargetList. Finally it sorts the whole of m_AreaTargetList by distance
	/// from vPosition.
	/// </summary>
	void
	ProcessListForTargets
	(
		string sName,
		ModuleEffect.AreaCategory.TargetSelection targetSelection,
		ModuleEffect.AreaCategory.AreaType areaType,
		Faction sourceFaction,
		float fRadius,
		float fRange,
		float fConeAngle,
		bool disableRaycast,
		Vector3 vPosition,
		GameObject sourceTransform,
		string[] tagsToIgnore = null
	)
	{
		Vector3 vSelfPosition = vPosition;
		List<GameObject> senseList = new List<GameObject>(GameObject.FindGameObjectsWithTag(sName));
		
		List<GameObject> targetListFull = new List<GameObject>();
		// Objects with a BoxCollider are removed in a second pass so senseList is not changed
		// while it is being indexed.
		List<GameObject> boxesToRemove = new List<GameObject>();
		int nSenseCount = senseList.Count;
		for (int i = 0; i < nSenseCount; ++i)
		{
			GameObject privateQuarter = senseList[i];
			BoxCollider bc_pq = privateQuarter.GetComponent<BoxCollider>();
			if (bc_pq)
			{
				boxesToRemove.Add(privateQuarter);
			}
		}
		int nCount2 = boxesToRemove.Count;
		for (int i = 0; i < nCount2; ++i)
		{
			GameObject privateQuarter = boxesToRemove[i];
			senseList.Remove(privateQuarter);
		}
		
		switch (areaType)
		{
		case ModuleEffect.AreaCategory.AreaType.Cone:
			{
				// One cone object is created and reset with Set for each target that has a
				// TargetHandler.
				CollisionCone cyg = new CollisionCone(Vector3.zero, Vector3.forward, 0.0f, 1.0f);
				Transform target1 = gameObject.transform;
				if (m_IsArea && m_AreaSource)
				{
					target1 = m_AreaSource.transform;
				}
				// When AimY is below 360, the live transform is briefly turned to that yaw so its
				// forward direction follows the aim. The original rotation is put back after the
				// loop.
				Quaternion original = target1.rotation;
				if (AimY < 360.0f)
				{
					target1.rotation = Quaternion.Euler(0.0f, AimY, 0.0f);
				}
				foreach (GameObject g in senseList)
				{
					{
						float targetY = g.transform.position.y;
						Vector3 position = GetCenterPosition(g);
						{
							// A target whose feet are at or below the origin and whose centre is
							// at or above it is measured at the origin's height. Example: origin y
							// 1, feet 0, centre 1.8 gives position.y 1.
							if (targetY <= vPosition.y && position.y >= vPosition.y)
							{
								position.y = vPosition.y;
							}
						}
						Vector3 vDirToTarget = (position - vPosition);
						if (DebugDetailed())
						{
							Logger.Info(GameLog.MODULES, "g: " + g + " distance: " + vDirToTarget.magnitude + " vDirToTarget: " + vDirToTarget);
						}
						// The cone's length check uses fRange, not fRadius, and the distance must
						// be strictly less than fRange.
						if (vDirToTarget.magnitude < fRange)
						{
							// Targets with a TargetHandler use its cone-sphere test with half the
							// cone angle. Others are tested by the angle to their centre. Example:
							// a 90 degree cone accepts angles under 45.
							TargetHandler rh = g.GetComponentInChildren<TargetHandler>();
							if (rh)
							{
								cyg.Set(vSelfPosition, target1.forward, fConeAngle * 0.5f, fRange);
								if (rh.ConeTargetSphereIntersection(cyg))
								{
									targetListFull.Add(g);
									if (DebugDetailed())
									{
										Logger.Info(GameLog.MODULES, "g: " + g + " added to list");
									}
								}
							}
							else
							{
								float fAngle = Vector3.Angle(target1.forward, vDirToTarget.normalized);
								if (DebugDetailed())
								{
									Logger.Info(GameLog.MODULES, "g: " + g + " fAngle: " + fAngle);
								}
								if (Mathf.Abs(fAngle) < fConeAngle * 0.5f)
								{
									targetListFull.Add(g);
									if (DebugDetailed())
									{
										Logger.Info(GameLog.MODULES, "g: " + g + " added to list");
									}
								}
							}
						}
					}
				}
				target1.rotation = original;
			}
			break;
		case ModuleEffect.AreaCategory.AreaType.Cylinder:
			{
				foreach (GameObject g in senseList)
				{
					Vector3 vPositionA = g.transform.position;
					// Horizontal distance is measured at the area centre's height, so only the XZ
					// offset counts against the radius.
					vPositionA.y = vPosition.y;
					
					// Three heights relative to the origin are tested: base, middle and top. For a
					// Player or NPC, the CharacterController centre gives the middle and twice
					// that gives the top. Example: feet 0.5 below the origin and centre y 1 give
					// -0.5, 0.5 and 1.5.
					float fHeightDiff = g.transform.position.y - vPosition.y;
					float fHeightDiffMid = fHeightDiff;
					float fHeightDiffTop = fHeightDiff;
					switch (sName)
					{
					case "Player":
					case "NPC":
						{
							CharacterController cc = g.GetComponent<CharacterController>();
							GameObject boxCollider = GameObjectExtensions.FindChildGameObjectByName(g, "Box", true);
							if (cc != null && cc.enabled)
							{
								fHeightDiffMid += cc.center.y;
								fHeightDiffTop += cc.center.y * 2.0f;
							}
							else if (boxCollider != null && boxCollider.activeSelf)
							{
								fHeightDiffMid += boxCollider.transform.localPosition.y;
								fHeightDiffTop += boxCollider.transform.localPosition.y * 2.0f;
							}
						}
						break;
					case "TargetBox":
						{
							// A TargetBox takes its height values from its parent object.
							GameObject npc = g.transform.parent.gameObject;
							if (npc)
							{
								CharacterController cc = npc.GetComponent<CharacterController>();
								GameObject boxCollider = GameObjectExtensions.FindChildGameObjectByName(npc, "Box", true);
								if (cc != null && cc.enabled)
								{
									fHeightDiffMid += cc.center.y;
									fHeightDiffTop += cc.center.y * 2.0f;
								}
								else if (boxCollider != null && boxCollider.activeSelf)
								{
									fHeightDiffMid += boxCollider.transform.localPosition.y;
									fHeightDiffTop += boxCollider.transform.localPosition.y * 2.0f;
								}
								else
								{
									TargetHandler th = g.GetComponent<TargetHandler>();
									if (th)
									{
										float fCenterOffset = th.TargetPoint().y - g.transform.position.y;
										// A target point not above the box's own position sets all
										// three heights to 0.1, so the height test passes whenever
										// fRange is more than 0.1.
										if (fCenterOffset <= 0.0f)
										{
											fHeightDiff = 0.1f;
											fHeightDiffMid = 0.1f;
											fHeightDiffTop = 0.1f;
										}
										else
										{
											fHeightDiffMid += fCenterOffset;
											fHeightDiffTop += fCenterOffset * 2.0f;
										}
									}
									else if (g.collider)
									{
										// Bounds extents are half the size, so the middle adds a
										// quarter of the height and the top adds half of it.
										fHeightDiffMid += g.collider.bounds.extents.y * 0.5f;
										fHeightDiffTop += g.collider.bounds.extents.y;
									}
								}
							}
						}
						break;
					default:
						{
							if (g.collider)
							{
								fHeightDiffMid += g.collider.bounds.extents.y * 0.5f;
								fHeightDiffTop += g.collider.bounds.extents.y;
							}
							else
							{
								// An object without a collider is treated as one unit tall.
								fHeightDiffMid += 0.5f;
								fHeightDiffTop += 1.0f;
							}
						}
						break;
					}
	
					if (DebugDetailed())
					{
						Logger.Info(GameLog.MODULES, "g: " + g + " distance: " + (vPositionA - vPosition).magnitude + " fHeightDiff: " + fHeightDiff + " fHeightDiffMid: " + fHeightDiffMid + " fHeightDiffTop: " + fHeightDiffTop);
					}
					
					// The horizontal distance must be strictly less than fRadius. At least one of
					// the three heights must lie strictly between 0 and fRange.
					if ((vPositionA - vPosition).magnitude < fRadius)
					{
						if ((fHeightDiff > 0.0f && fHeightDiff < fRange) || 
							(fHeightDiffMid > 0.0f && fHeightDiffMid < fRange) || 
							(fHeightDiffTop > 0.0f && fHeightDiffTop < fRange))
						{
							targetListFull.Add(g);
							if (DebugDetailed())
							{
								Logger.Info(GameLog.MODULES, "g: " + g + " added to list");
							}
						}
					}
				}
			}
			break;
		default:
			{
				foreach (GameObject g in senseList)
				{
					if (DebugDetailed())
					{
						Logger.Info(GameLog.MODULES, "g: " + g + " distance: " + (g.transform.position - vPosition).magnitude);
					}
					// Sphere and any other area type measure from the transform position, not the
					// centre, and use a strict less-than against fRadius.
					if ((g.transform.position - vPosition).magnitude < fRadius)
					{
				    	targetListFull.Add(g);
						if (DebugDetailed())
						{
							Logger.Info(GameLog.MODULES, "g: " + g + " added to list");
						}
					}
				}
			}
			break;
		}
					
		// All passes every shape hit. Allies needs the target faction to equal the source faction,
		// and Enemies needs it to differ. Source keeps only the source object. Any other selection
		// value adds nothing.
		switch (targetSelection)
		{
		case ModuleEffect.AreaCategory.TargetSelection.All:
			{
				int nCount = targetListFull.Count;
				for(int i = 0; i < nCount; ++i)
				{
					GameObject g = targetListFull[i];
					DoChecksAndAddToAreaTargetList(sName, g, disableRaycast, vPosition, sourceFaction, tagsToIgnore);
				}
			}
			break;
		case ModuleEffect.AreaCategory.TargetSelection.Allies:
			{
				int nCount = targetListFull.Count;
				for(int i = 0; i < nCount; ++i)
				{
					GameObject g = targetListFull[i];
					Faction targetFaction = FactionProvider.GetFaction(g, true);
					if (targetFaction == sourceFaction)
					{
						DoChecksAndAddToAreaTargetList(sName, g, disableRaycast, vPosition, sourceFaction, tagsToIgnore);
					}
				}
			}
			break;
		case ModuleEffect.AreaCategory.TargetSelection.Enemies:
			{
				int nCount = targetListFull.Count;
				for(int i = 0; i < nCount; ++i)
				{
					GameObject g = targetListFull[i];
					Faction targetFaction = FactionProvider.GetFaction(g, true);
					if (DebugDetailed())
					{
						Logger.Info(GameLog.MODULES, "g: " + g + " faction: " + targetFaction);
					}
					if (targetFaction != sourceFaction)
					{
						DoChecksAndAddToAreaTargetList(sName, g, disableRaycast, vPosition, sourceFaction, tagsToIgnore);
					}
				}
			}
			break;
		case ModuleEffect.AreaCategory.TargetSelection.Source:
			{
				int nCount = targetListFull.Count;
				for(int i = 0; i < nCount; ++i)
				{
					GameObject g = targetListFull[i];
					// A TargetBox counts as the source when its parent is the source object.
					if (sName == "TargetBox")
					{
						if (g.transform.parent.gameObject == sourceTransform)
						{
							DoChecksAndAddToAreaTargetList(sName, g, disableRaycast, vPosition, sourceFaction, tagsToIgnore);
						}
					}
					else
					{
						if (g == sourceTransform)
						{
							DoChecksAndAddToAreaTargetList(sName, g, disableRaycast, vPosition, sourceFaction, tagsToIgnore);
						}
					}
				}
			}
			break;
		}

		// Sorts every entry in m_AreaTargetList nearest first by distance from vPosition, so index
		// 0 is the closest.
		m_AreaTargetList.Sort(
		delegate (GameObject left, GameObject right)
		{		
			return Closest(left, right, vPosition);
		}
		);
		
		
		if (DebugMediumOrHigher())
		{
			Logger.Info(GameLog.MODULES, "Found: " + m_AreaTargetList.Count);
		}
	}


}

/*
 * Holds lookups and severity scaling for a module controller. A tag lookup returns the network
 * view ID of a spawned entity, and the hitmark queries read the longest remaining duration among
 * active effects in m_Effects. Each HandleScaleBy handler picks one input value and passes it to
 * SeverityScaleBy. That input is the last damage or healing dealt or received by the effect's user
 * or its source, or the distance to m_Target. SeverityScaleBy maps the value through the effect's
 * modifier category range, and the handler writes the result into the state's m_Severity. Detailed
 * logging runs only when the matching Debug level check passes.
 */
using UnityEngine;
using System.Collections.Generic;
using Logging;

public partial class ModuleController : MonoBehaviour {
	
	/// <summary>
	/// Scans m_SpawnedEntities in list order and returns the view ID of the first entry whose
	/// m_TeleportToTag equals tag and whose m_Instance is not null. If nothing matches, including
	/// when the list is empty, it returns NetworkViewID.unassigned.
	/// </summary>
	public uLink.NetworkViewID GetSpawnedEntityWithTeleportToTag( string tag )
	{
		// This whole block only logs. Both branches check for a NetworkView on this object first,
		// so an object without one is logged without a view ID instead of being dereferenced.
		if( DebugDetailed() )
		{
			if( uLink.NetworkView.Get(gameObject)  != null )
			{
			    Logger.Info( GameLog.MODULES,  "ModuleControllerServer GetSpawnedEntityWithTeleportToTag: " + m_SpawnedEntities.Count.ToString() + " ViewID: " + uLink.NetworkView.Get(gameObject).viewID.ToString() + " GameObject: " +  gameObject.ToString() + " tag: " + tag );
			}
			else
			{
			    Logger.Info( GameLog.MODULES,  "ModuleControllerServer GetSpawnedEntityWithTeleportToTag: " + m_SpawnedEntities.Count.ToString() + " GameObject: " +  gameObject.ToString() + " tag: " + tag );
				
			}
		     Logger.Info( GameLog.MODULES, "m_SpawnedEntities.Count: " + m_SpawnedEntities.Count.ToString() );
		}
		
		for( int i=0; i< m_SpawnedEntities.Count; i++ )
		{

			// Entries with a null instance are skipped even when their tag matches, so a later
			// entry with the same tag can still be returned.
			if( m_SpawnedEntities[i].m_Instance != null )
			{

				if( m_SpawnedEntities[i].m_TeleportToTag == tag ) 
				{

					if( DebugDetailed() )
					{
						 Logger.Info( GameLog.MODULES,  "found at: " + i + " viewID: " + uLink.NetworkView.Get(m_SpawnedEntities[i].m_Instance ).viewID.ToString() );
					}
					// Returns at the first hit, so when several live entries share a tag, the
					// lowest index wins.
					return uLink.NetworkView.Get(m_SpawnedEntities[i].m_Instance ).viewID;

				}
			}
		}
		// Callers compare against unassigned to detect "not found", as the array overload below
		// does.
		return uLink.NetworkViewID.unassigned;
	}

	
	/// <summary>
	/// Tries each tag in array order and returns the result for the first tag that matches any live
	/// entity. The tag's position in the array therefore sets the priority, not the entity's
	/// position in the list. For example, with tags {"a","b"}, an entity tagged "a" at index 5
	/// beats one tagged "b" at index 0. An empty array returns unassigned.
	/// </summary>
	public uLink.NetworkViewID GetSpawnedEntityWithTeleportToTag( string [] tags )
	{
		
		for( int i=0; i<tags.Length; i++ )
		{
			uLink.NetworkViewID nViewID = GetSpawnedEntityWithTeleportToTag( tags[i]);
			if( nViewID != uLink.NetworkViewID.unassigned )
				return nViewID;
		}
		
		return uLink.NetworkViewID.unassigned;		
	}
		
	/// <summary>
	/// Linear scan of m_AssociatedAreas using the GameObject equality operator. An empty list or an
	/// area that isn't listed gives false.
	/// </summary>
	public bool IsThisMyArea( GameObject area )
	{
		for( int i=0; i< m_AssociatedAreas.Count; i++ )
		{
			if( m_AssociatedAreas[i] == area )
				return true;
		}
		return false;
	}

	
	public float GetThreatPoints()
	{
		return m_ThreatPoints;
	}
	
	/// <summary>
	/// With no health component this controller is treated as always alive. Otherwise the
	/// component's IsAlive flag decides.
	/// </summary>
	public bool IsAlive()
	{
		if( m_HealthComponent )
			return m_HealthComponent.IsAlive;
		
		return true;
	}
	
	/// <summary>
	/// Returns the largest m_RemainingDuration among effects whose group has this hitmark. None
	/// short-circuits to 0.
	/// </summary>
	public float GetCustomHitmarkDuration ( ModuleEffectGroup.ModuleHitmark hitmark )
	{
		if( hitmark == ModuleEffectGroup.ModuleHitmark.None )
			return 0.0f;
		
		// Starting at 0 means the result is never negative, and it stays 0 when no effect carries
		// the hitmark. For example, remaining durations 2.5 and 4 for the same hitmark give 4.
		float maxDuration = 0.0f;
		for( int i=0; i< m_Effects.Count; i++ )
		{
			if( m_Effects[i].m_Group.m_Hitmark == hitmark && maxDuration < m_Effects[i].m_RemainingDuration )
				maxDuration = m_Effects[i].m_RemainingDuration;
		}
		return maxDuration;
	}
	
	/// <summary>
	/// Builds one entry per hitmark seen in m_Effects, holding the largest remaining duration for
	/// that hitmark. A caller can index the result with None without a key check.
	/// </summary>
	public Dictionary<ModuleEffectGroup.ModuleHitmark, float> GetCustomHitmarkDurations ()
	{
		Dictionary<ModuleEffectGroup.ModuleHitmark, float> dictHitmarkDurations = new Dictionary<ModuleEffectGroup.ModuleHitmark, float>();
		// None is always present with 0 and is never updated, because effects with the None
		// hitmark are filtered out below.
		dictHitmarkDurations.Add( ModuleEffectGroup.ModuleHitmark.None, 0.0f );
		
		
		for( int i=0; i< m_Effects.Count; i++ )
		{
			// The first effect seen for a hitmark stores its duration as found. Later effects
			// replace it only when larger, so with 1.0, 3.0 and 2.0 the entry ends at 3.0. Unlike
			// GetCustomHitmarkDuration, that first value is not compared against 0.
			if( m_Effects[i].m_Group.m_Hitmark != ModuleEffectGroup.ModuleHitmark.None )
			{
				// see if we already have an entry for this hitmark
				if( dictHitmarkDurations.ContainsKey( m_Effects[i].m_Group.m_Hitmark) == true )
				{
					// check to see if the duration is greater than the new one we've found
					if( dictHitmarkDurations[m_Effects[i].m_Group.m_Hitmark] < m_Effects[i].m_RemainingDuration )
						dictHitmarkDurations[m_Effects[i].m_Group.m_Hitmark] = m_Effects[i].m_RemainingDuration;
					
				}
				else
				{
					dictHitmarkDurations.Add( m_Effects[i].m_Group.m_Hitmark, m_Effects[i].m_RemainingDuration );
				}
			}
				
		}
				
		return dictHitmarkDurations;
	}
	

	/// <summary>
	/// Maps input linearly from the category's [m_MinValue, m_MaxValue] range onto [m_MinSeverity,
	/// m_MaxSeverity]. Inputs outside the range are clamped to the matching end severity. Every
	/// handler below calls this, so changing it changes all of them.
	/// </summary>
	float SeverityScaleBy( ModuleEffectState state, float input )
	{
		// The upper bound is tested before the lower one. If m_MaxValue is below m_MinValue, any
		// input above m_MaxValue gets the maximum severity.
		if( input > state.m_Effect.m_EffectModifierCategoryData.m_MaxValue )
		{
			return state.m_Effect.m_EffectModifierCategoryData.m_MaxSeverity;
		}
		else if( input < state.m_Effect.m_EffectModifierCategoryData.m_MinValue )
		{
			return state.m_Effect.m_EffectModifierCategoryData.m_MinSeverity;
		}
		else
		{
		
			// This branch is reached only when m_MinValue <= input <= m_MaxValue, so the spread
			// here is zero or positive.
			float maxMinSpread = state.m_Effect.m_EffectModifierCategoryData.m_MaxValue - state.m_Effect.m_EffectModifierCategoryData.m_MinValue;
			
			// avoid divide by zero
			if( maxMinSpread == 0.0f )
			{
				// With equal bounds, an input in range equals m_MinValue, so this returns
				// m_MinSeverity.
				if( input <= state.m_Effect.m_EffectModifierCategoryData.m_MinValue )
					return state.m_Effect.m_EffectModifierCategoryData.m_MinSeverity;
				
				return  state.m_Effect.m_EffectModifierCategoryData.m_MaxSeverity;
				
			}
		
			float perUnitRange = 1.0f / maxMinSpread;
		
			// factor is the input's fraction of the way through the value range, from 0 at
			// m_MinValue to 1 at m_MaxValue.
			float factor = perUnitRange * (input - state.m_Effect.m_EffectModifierCategoryData.m_MinValue);
		
			// Worked example: MinValue 0, MaxValue 100, MinSeverity 1, MaxSeverity 3, input 25.
			// That gives perUnitRange 0.01 and factor 0.25, so severity is 0.25 * 2 + 1 = 1.5.
			float fSeverity = ( factor * ( state.m_Effect.m_EffectModifierCategoryData.m_MaxSeverity - state.m_Effect.m_EffectModifierCategoryData.m_MinSeverity ) )
				 + state.m_Effect.m_EffectModifierCategoryData.m_MinSeverity;
		
		
			if( DebugDetailed() )
		    	Logger.Info( GameLog.MODULES,  "SeverityScaleBy - MinValue: " + state.m_Effect.m_EffectModifierCategoryData.m_MinValue.ToString() + " MaxValue: " + state.m_Effect.m_EffectModifierCategoryData.m_MaxValue.ToString() + " factor: " + factor.ToString() + " MinSeverity: " + state.m_Effect.m_EffectModifierCategoryData.m_MinSeverity.ToString() 
							+ " MaxSeverity: " + state.m_Effect.m_EffectModifierCategoryData.m_MaxSeverity.ToString() + " fSeverity: " + fSeverity.ToString() ); 
		
			return fSeverity;
		}
		
	}
	

	/// <summary>
	/// Scales severity by the last damage dealt by the effect's user controller.
	/// state.m_UserModuleController is dereferenced with no check, so it must be set before this
	/// runs.
	/// </summary>
	void HandleScaleByDamageDone( ModuleEffectState state )
	{
		if( DebugBasicOrHigher() )
		{
			if( uLink.NetworkView.Get(gameObject) != null )
			    Logger.Info( GameLog.MODULES,  "ModuleControllerServer HandleScaleByDamageDone: " + ( WelreLia.Ability_Effects) state.m_ModuleGuid + "(0x"+ state.m_ModuleGuid.ToString("X") +"). ViewID: " + uLink.NetworkView.Get(gameObject).viewID.ToString() 
				+ " GameObject: " +  gameObject.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + state.m_InternalIndex.ToString()  );
			else
			    Logger.Info( GameLog.MODULES,  "ModuleControllerServer HandleScaleByDamageDone: " + ( WelreLia.Ability_Effects) state.m_ModuleGuid + "(0x"+ state.m_ModuleGuid.ToString("X") +")."
				+ " GameObject: " +  gameObject.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + state.m_InternalIndex.ToString()  );
				
			
		    Logger.Info( GameLog.MODULES,  "Last Damage Done: " + state.m_UserModuleController.GetLastHealthAdjustmentDealt( 0, true ).ToString() ); 
				
		}

		// Passing 0 as the first argument, rather than the module guid, is what separates this
		// from the MatchingUid variant. The damage handlers pass true as the second argument, and
		// the healing handlers pass false.
		state.m_Severity = SeverityScaleBy( state, state.m_UserModuleController.GetLastHealthAdjustmentDealt( 0, true ) );
		
		if( DebugMediumOrHigher() )
		    Logger.Info( GameLog.MODULES,  "m_Severity: "  + state.m_Severity.ToString() + " DamageDone: " + state.m_UserModuleController.GetLastHealthAdjustmentDealt( 0, true ).ToString() ); 
		return;
	}	
		
	/// <summary>
	/// Same as HandleScaleByDamageDone, but the last damage dealt is queried with this effect's
	/// m_ModuleGuid instead of 0.
	/// </summary>
	void HandleScaleByDamageDoneMatchingUid( ModuleEffectState state )
	{
		if( DebugBasicOrHigher() )
		{
			if( uLink.NetworkView.Get(gameObject) != null )
			    Logger.Info( GameLog.MODULES,  "ModuleControllerServer HandleScaleByDamageDoneMatchingUid: " + ( WelreLia.Ability_Effects) state.m_ModuleGuid + "(0x"+ state.m_ModuleGuid.ToString("X") +"). ViewID: " + uLink.NetworkView.Get(gameObject).viewID.ToString() 
				+ " GameObject: " +  gameObject.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + state.m_InternalIndex.ToString()  );
			else
			    Logger.Info( GameLog.MODULES,  "ModuleControllerServer HandleScaleByDamageDoneMatchingUid: " + ( WelreLia.Ability_Effects) state.m_ModuleGuid + "(0x"+ state.m_ModuleGuid.ToString("X") +")."
				+ " GameObject: " +  gameObject.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + state.m_InternalIndex.ToString()  );
				
			
		    Logger.Info( GameLog.MODULES,  "Last Damage Done: " 
				+ state.m_UserModuleController.GetLastHealthAdjustmentDealt( state.m_ModuleGuid, true ).ToString() ); 
				
		}
				
		state.m_Severity = SeverityScaleBy( state, state.m_UserModuleController.GetLastHealthAdjustmentDealt( state.m_ModuleGuid, true ) );
		
		if( DebugMediumOrHigher() )
		    Logger.Info( GameLog.MODULES,  "m_Severity: "  + state.m_Severity.ToString() + " DamageDone: " 
				+ state.m_UserModuleController.GetLastHealthAdjustmentDealt( state.m_ModuleGuid, true ).ToString() ); 
				
		return;
	}
	
	/// <summary>
	/// Scales severity by the last damage received by the effect's user controller. As in the dealt
	/// handlers, m_UserModuleController must be non-null.
	/// </summary>
	void HandleScaleByDamageReceived( ModuleEffectState state )
	{
		if( DebugBasicOrHigher() )
		{
			if( uLink.NetworkView.Get(gameObject) != null )
			    Logger.Info( GameLog.MODULES,  "ModuleControllerServer HandleScaleByDamageReceived: " + ( WelreLia.Ability_Effects) state.m_ModuleGuid + "(0x"+ state.m_ModuleGuid.ToString("X") +"). ViewID: " + uLink.NetworkView.Get(gameObject).viewID.ToString() + " GameObject: " +  gameObject.ToString() 
				+ " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + state.m_InternalIndex.ToString()  );	
			else
			    Logger.Info( GameLog.MODULES,  "ModuleControllerServer HandleScaleByDamageReceived: " + ( WelreLia.Ability_Effects) state.m_ModuleGuid + "(0x"+ state.m_ModuleGuid.ToString("X") +")." 
				+ " GameObject: " +  gameObject.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + state.m_InternalIndex.ToString()  );	
			
		    Logger.Info( GameLog.MODULES,  "Last Damage Received: " + state.m_UserModuleController.GetLastHealthAjustmentReceived( 0, true ).ToString() ); 
				
		}
				
		// The received query is queried again separately for the debug log below, so severity
		// comes from this call alone.
		state.m_Severity = SeverityScaleBy( state, state.m_UserModuleController.GetLastHealthAjustmentReceived( 0, true ) );
		
		if( DebugMediumOrHigher() )
		    Logger.Info( GameLog.MODULES,  "m_Severity: "  + state.m_Severity.ToString() + " DamageTaken: " + state.m_UserModuleController.GetLastHealthAjustmentReceived( 0, true ).ToString() ); 
				
		return;
	}
	

	/// <summary>
	/// Received-damage variant that passes the effect's m_ModuleGuid instead of 0 to the user
	/// controller's query.
	/// </summary>
	void HandleScaleByDamageReceivedMatchingUid( ModuleEffectState state )
	{
		if( DebugBasicOrHigher() )
		{
			if( uLink.NetworkView.Get(gameObject) != null )
			    Logger.Info( GameLog.MODULES,  "ModuleControllerServer HandleScaleByDamageReceivedMatchingUid: " + ( WelreLia.Ability_Effects) state.m_ModuleGuid + "(0x"+ state.m_ModuleGuid.ToString("X") +"). ViewID: " + uLink.NetworkView.Get(gameObject).viewID.ToString() 
				+ " GameObject: " +  gameObject.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + state.m_InternalIndex.ToString()  );
			else
			    Logger.Info( GameLog.MODULES,  "ModuleControllerServer HandleScaleByDamageReceivedMatchingUid: " + ( WelreLia.Ability_Effects) state.m_ModuleGuid + "(0x"+ state.m_ModuleGuid.ToString("X") +")."
				+ " GameObject: " +  gameObject.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + state.m_InternalIndex.ToString()  );
				
			
		    Logger.Info( GameLog.MODULES,  "Last Damage Received: " 
				+ state.m_UserModuleController.GetLastHealthAjustmentReceived( state.m_ModuleGuid, true ).ToString() ); 
				
		}
				
		state.m_Severity = SeverityScaleBy( state, state.m_UserModuleController.GetLastHealthAjustmentReceived( state.m_ModuleGuid, true ) );
		
		if( DebugMediumOrHigher() )
		    Logger.Info( GameLog.MODULES,  "m_Severity: "  + state.m_Severity.ToString() + " DamageTaken: " 
				+ state.m_UserModuleController.GetLastHealthAjustmentReceived( state.m_ModuleGuid, true ).ToString() ); 
				
		return;
	}		

	/// <summary>
	/// Reads the last damage received by the effect's source controller rather than its user. It
	/// needs both m_Source and m_SourceModuleController, and falls back when either is missing.
	/// </summary>
	void HandleScaleByDamageReceivedBySource( ModuleEffectState state )
	{
		if( DebugBasicOrHigher() )
		{
			if( uLink.NetworkView.Get(gameObject) != null )
			    Logger.Info( GameLog.MODULES,  "ModuleControllerServer HandleScaleByDamageReceivedBySource: " + ( WelreLia.Ability_Effects) state.m_ModuleGuid + "(0x"+ state.m_ModuleGuid.ToString("X") +"). ViewID: "
			 	+ uLink.NetworkView.Get(gameObject).viewID.ToString() + " GameObject: " +  gameObject.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + state.m_InternalIndex.ToString()  );	
			else
			    Logger.Info( GameLog.MODULES,  "ModuleControllerServer HandleScaleByDamageReceivedBySource: " + ( WelreLia.Ability_Effects) state.m_ModuleGuid + "(0x"+ state.m_ModuleGuid.ToString("X") +")."
			 	+ " GameObject: " +  gameObject.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + state.m_InternalIndex.ToString()  );	
				
			
			if( state.m_Source && state.m_SourceModuleController )
			    Logger.Info( GameLog.MODULES,  "Last Damage Received: " + state.m_SourceModuleController.GetLastHealthAjustmentReceived( 0, true ).ToString() );
				
		}
		// The value is read once into inputValue, so the severity and the debug log below report
		// the same number.
		if( state.m_Source && state.m_SourceModuleController )
		{
			float inputValue =state.m_SourceModuleController.GetLastHealthAjustmentReceived( 0, true ); 
			state.m_Severity = SeverityScaleBy( state, inputValue );
		
			if( DebugMediumOrHigher() )
		    	Logger.Info( GameLog.MODULES,  "m_Severity: "  + state.m_Severity.ToString() + " DamageTaken: " + inputValue.ToString() );
		}
		else
		{
			// Fallback when the source is missing: input 0 still goes through SeverityScaleBy. The
			// result is therefore not always m_MinSeverity. With MinValue -10, MaxValue 10 and
			// severities 0 to 2, it gives 1.
			state.m_Severity = SeverityScaleBy( state, 0.0f );		
			Logger.Error( GameLog.MODULES, "ModuleControllerServer HandleScaleByDamageReceivedBySource called but source not valid or has no module controller" );
		}
				
		
		return;
	}

	/// <summary>
	/// Same source checks and fallback as HandleScaleByDamageReceivedBySource, but the source's
	/// received query is passed the effect's m_ModuleGuid.
	/// </summary>
	void HandleScaleByDamageReceivedBySourceMatchingUid( ModuleEffectState state )
	{
		if( DebugBasicOrHigher() )
		{
			if( uLink.NetworkView.Get(gameObject) != null )
			    Logger.Info( GameLog.MODULES,  "ModuleControllerServer HandleScaleByDamageReceivedBySourceMatchingUid: " + ( WelreLia.Ability_Effects) state.m_ModuleGuid + "(0x"+ state.m_ModuleGuid.ToString("X") +"). ViewID: " + uLink.NetworkView.Get(gameObject).viewID.ToString() 
				+ " GameObject: " +  gameObject.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + state.m_InternalIndex.ToString()  );
			else
			    Logger.Info( GameLog.MODULES,  "ModuleControllerServer HandleScaleByDamageReceivedBySourceMatchingUid: " + ( WelreLia.Ability_Effects) state.m_ModuleGuid + "(0x"+ state.m_ModuleGuid.ToString("X") +")."
				+ " GameObject: " +  gameObject.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + state.m_InternalIndex.ToString()  );
				
			
			if( state.m_Source && state.m_SourceModuleController )
			    Logger.Info( GameLog.MODULES,  "Last Damage Received: " + state.m_SourceModuleController.GetLastHealthAjustmentReceived( state.m_ModuleGuid, true ).ToString() );
				
		}
		if( state.m_Source && state.m_SourceModuleController )
		{
			float inputValue =state.m_SourceModuleController.GetLastHealthAjustmentReceived( state.m_ModuleGuid, true ); 
			state.m_Severity = SeverityScaleBy( state, inputValue );
		
			if( DebugMediumOrHigher() )
		    	Logger.Info( GameLog.MODULES,  "m_Severity: "  + state.m_Severity.ToString() + " DamageTaken: " + inputValue.ToString() );
		}
		else
		{
			state.m_Severity = SeverityScaleBy( state, 0.0f );		
			Logger.Error( GameLog.MODULES, "ModuleControllerServer HandleScaleByDamageReceivedBySource called but source not valid or has no module controller" );
		}
				
		
		return;
	}
	
	/// <summary>
	/// Reads the last damage dealt by the effect's source controller. If m_Source or
	/// m_SourceModuleController is missing, it scales input 0 and logs an error.
	/// </summary>
	void HandleScaleByDamageDoneBySource( ModuleEffectState state )
	{
		if( DebugBasicOrHigher() )
		{
			if( uLink.NetworkView.Get(gameObject) != null )
			    Logger.Info( GameLog.MODULES,  "ModuleControllerServer HandleScaleByDamageDoneBySource: " + ( WelreLia.Ability_Effects) state.m_ModuleGuid + "(0x"+ state.m_ModuleGuid.ToString("X") +"). ViewID: " + uLink.NetworkView.Get(gameObject).viewID.ToString()
			 	+ " GameObject: " +  gameObject.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + state.m_InternalIndex.ToString()  );	
			else
			    Logger.Info( GameLog.MODULES,  "ModuleControllerServer HandleScaleByDamageDoneBySource: " + ( WelreLia.Ability_Effects) state.m_ModuleGuid + "(0x"+ state.m_ModuleGuid.ToString("X") +")."
			 	+ " GameObject: " +  gameObject.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + state.m_InternalIndex.ToString()  );	
				
			
			if( state.m_Source && state.m_SourceModuleController )
		    Logger.Info( GameLog.MODULES,  "Last Damage Done: " + state.m_SourceModuleController.GetLastHealthAdjustmentDealt( 0, true ).ToString() ); 
		}
		// The source and its controller are checked together, so a source without a controller
		// takes the error path.
		if( state.m_Source && state.m_SourceModuleController )
		{
			float inputValue =state.m_SourceModuleController.GetLastHealthAdjustmentDealt( 0, true ); 
			state.m_Severity = SeverityScaleBy( state, inputValue );
		
			if( DebugMediumOrHigher() )
		    	Logger.Info( GameLog.MODULES,  "m_Severity: "  + state.m_Severity.ToString() + " DamageDone: " + inputValue.ToString() );
		}
		else
		{
			state.m_Severity = SeverityScaleBy( state, 0.0f );	
			Logger.Error( GameLog.MODULES, "ModuleControllerServer HandleScaleByDamageDoneBySource called but source not valid or has no module controller" );
		}
		
		return;
	}
	
	/// <summary>
	/// Source-based dealt-damage variant that passes the effect's m_ModuleGuid to
	/// GetLastHealthAdjustmentDealt.
	/// </summary>
	void HandleScaleByDamageDoneBySourceMatchingUid( ModuleEffectState state )
	{
		if( DebugBasicOrHigher() )
		{
			if( uLink.NetworkView.Get(gameObject) != null )
			    Logger.Info( GameLog.MODULES,  "ModuleControllerServer HandleScaleByDamageDoneBySourceMatchingUid: " + ( WelreLia.Ability_Effects) state.m_ModuleGuid + "(0x"+ state.m_ModuleGuid.ToString("X") +"). ViewID: " + uLink.NetworkView.Get(gameObject).viewID.ToString() 
				+ " GameObject: " +  gameObject.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + state.m_InternalIndex.ToString()  );
			else
			    Logger.Info( GameLog.MODULES,  "ModuleControllerServer HandleScaleByDamageDoneBySourceMatchingUid: " + ( WelreLia.Ability_Effects) state.m_ModuleGuid + "(0x"+ state.m_ModuleGuid.ToString("X") +")."
				+ " GameObject: " +  gameObject.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + state.m_InternalIndex.ToString()  );
				
			
			if( state.m_Source && state.m_SourceModuleController )
			    Logger.Info( GameLog.MODULES,  "Last Damage Done: " 
				+ state.m_SourceModuleController.GetLastHealthAdjustmentDealt( state.m_ModuleGuid, true ).ToString() ); 
				
		}
		if( state.m_Source && state.m_SourceModuleController )
		{
			// The value is read once and reused for the debug log.
			float inputValue =state.m_SourceModuleController.GetLastHealthAdjustmentDealt( state.m_ModuleGuid, true ); 
			state.m_Severity = SeverityScaleBy( state, inputValue );
		
			if( DebugMediumOrHigher() )
		    	Logger.Info( GameLog.MODULES,  "m_Severity: "  + state.m_Severity.ToString() + " DamageDone: " + inputValue.ToString() );
		}
		else
		{
			state.m_Severity = SeverityScaleBy( state, 0.0f );	
			Logger.Error( GameLog.MODULES, "ModuleControllerServer HandleScaleByDamageDoneBySource called but source not valid or has no module controller" );
		}
		
		return;
	}
	
	/// <summary>
	/// Scales severity by the last healing dealt by the user controller. It is the same call as
	/// HandleScaleByDamageDone with false as the second argument.
	/// </summary>
	void HandleScaleByHealingDone( ModuleEffectState state )
	{
		if( DebugBasicOrHigher() )
		{
			if( uLink.NetworkView.Get(gameObject) != null )
				Logger.Info( GameLog.MODULES,  "ModuleControllerServer HandleScaleByHealingDone: " + ( WelreLia.Ability_Effects) state.m_ModuleGuid + "(0x"+ state.m_ModuleGuid.ToString("X") +"). ViewID: " + uLink.NetworkView.Get(gameObject).viewID.ToString() 
							+ " GameObject: " +  gameObject.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + state.m_InternalIndex.ToString()  );
			else
				Logger.Info( GameLog.MODULES,  "ModuleControllerServer HandleScaleByHealingDone: " + ( WelreLia.Ability_Effects) state.m_ModuleGuid + "(0x"+ state.m_ModuleGuid.ToString("X") +")."
							+ " GameObject: " +  gameObject.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + state.m_InternalIndex.ToString()  );
		}
		
		
		state.m_Severity = SeverityScaleBy( state, state.m_UserModuleController.GetLastHealthAdjustmentDealt( 0, false ) );
		
		if( DebugMediumOrHigher() )
		    Logger.Info( GameLog.MODULES,  "m_Severity: "  + state.m_Severity.ToString() + " HealDone: " + state.m_UserModuleController.GetLastHealthAdjustmentDealt( 0, false ).ToString() ); 
				
		return;
		
	}
	
	/// <summary>
	/// Healing variant that passes the effect's m_ModuleGuid instead of 0.
	/// </summary>
	void HandleScaleByHealingDoneMatchingUid( ModuleEffectState state )
	{
		if( DebugBasicOrHigher() )
		{
			if( uLink.NetworkView.Get(gameObject) != null )
				Logger.Info( GameLog.MODULES,  "ModuleControllerServer HandleScaleByHealingDoneMatchingUid: " + ( WelreLia.Ability_Effects) state.m_ModuleGuid + "(0x"+ state.m_ModuleGuid.ToString("X") +"). ViewID: " 
							+ uLink.NetworkView.Get(gameObject).viewID.ToString() + " GameObject: " +  gameObject.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + state.m_InternalIndex.ToString()  );
			else
				Logger.Info( GameLog.MODULES,  "ModuleControllerServer HandleScaleByHealingDoneMatchingUid: " + ( WelreLia.Ability_Effects) state.m_ModuleGuid + "(0x"+ state.m_ModuleGuid.ToString("X") +")."
					+ " GameObject: " +  gameObject.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + state.m_InternalIndex.ToString()  );
		}
		
		// m_UserModuleController must be non-null, as in the other user-based handlers.
		state.m_Severity = SeverityScaleBy( state, state.m_UserModuleController.GetLastHealthAdjustmentDealt( state.m_ModuleGuid, false ) );
		
		if( DebugMediumOrHigher() )
		    Logger.Info( GameLog.MODULES,  "m_Severity: "  + state.m_Severity.ToString() + " HealDone: " 
				+ state.m_UserModuleController.GetLastHealthAdjustmentDealt( state.m_ModuleGuid, false ).ToString() ); 
				
		return;
		
	}	
	/// <summary>
	/// Scales severity by the straight-line distance from this object to the controller's m_Target,
	/// not to the effect's source.
	/// </summary>
	void HandleScaleByDistance( ModuleEffectState state )
	{
		if( DebugBasicOrHigher() )
		{
			if( uLink.NetworkView.Get(gameObject) != null )
			    Logger.Info( GameLog.MODULES,  "ModuleControllerServer HandleScaleByDistance: " + ( WelreLia.Ability_Effects) state.m_ModuleGuid + "(0x"+ state.m_ModuleGuid.ToString("X") +"). ViewID: " + uLink.NetworkView.Get(gameObject).viewID.ToString() + " GameObject: " +  gameObject.ToString() 
				+ " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + state.m_InternalIndex.ToString()  );	
			else
			    Logger.Info( GameLog.MODULES,  "ModuleControllerServer HandleScaleByDistance: " + ( WelreLia.Ability_Effects) state.m_ModuleGuid + "(0x"+ state.m_ModuleGuid.ToString("X") +")." 
				+ " GameObject: " +  gameObject.ToString() + " m_InternalGroupIndex: " + state.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + state.m_InternalIndex.ToString()  );	
		}
		
		// The distance path runs only when both m_Target and m_TargetModuleController are set,
		// even though only m_Target's position is used.
		if( m_Target && m_TargetModuleController )
		{
			// The magnitude of the offset is the world-space distance. For example, positions
			// (0,0,0) and (3,4,0) give 5.
			Vector3 v3Pos = m_Target.transform.position - gameObject.transform.position;
			float inputValue = v3Pos.magnitude;
			state.m_Severity = SeverityScaleBy( state, inputValue );
		
			if( DebugMediumOrHigher() )
		    	Logger.Info( GameLog.MODULES,  "m_Severity: "  + state.m_Severity.ToString() + " Distance: " + inputValue );
		}
		else
		{
			// With no target, m_MinSeverity is assigned directly instead of calling
			// SeverityScaleBy, unlike the BySource handlers, which scale an input of 0.
			state.m_Severity = state.m_Effect.m_EffectModifierCategoryData.m_MinSeverity;
			
			if( DebugMediumOrHigher() )
		    	Logger.Info( GameLog.MODULES,  "m_Severity: "  + state.m_Severity.ToString() + " No Target" );
			
		}
				
		return;
	}

}

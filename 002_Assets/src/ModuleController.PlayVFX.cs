/*
 * Handles the visual-effect side of module effects on this controller: it removes material, shader
 * and tint overrides, and it spawns effects and beams. RemoveOverrideMaterialShaderTint picks the
 * affected object from the effect's affector, builds a name with EffectNameGenerator, and asks
 * that object's MaterialManager to drop each suffixed override that ApplyTo covers.
 * GetGameObjectToUse turns a PlayedOn value into the object itself or one of its WeaponControl
 * weapons, and both PlayVFX and SetupBeam route their objects through it. PlayVFX chooses a spawn
 * object or point from m_IsArea, m_Target and the world-point flag, while SetupBeam plays a prefab
 * on a "from" object and points its Target at a "to" object. These methods share the controller
 * fields m_Target, m_Attacker, m_IsArea and m_AreaSource, and both spawning paths scale the effect
 * by severity when the VFX data asks for it.
 */
using Logging;
using uLink;
using UnityEngine;

public partial class ModuleController : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// The names handed to MaterialManager are the EffectNameGenerator result plus a fixed suffix,
	/// so changing a suffix here changes which override entry each removal call names.
	/// </summary>
	void RemoveOverrideMaterialShaderTint( ModuleEffectState a )
	{
		// Inactive VFX data returns at once and nothing is removed.
		if( !a.m_Effect.m_VFXCategoryData.m_Active )
			return;
		
		ModuleEffect.VFXCategory.VFXType t = a.m_Effect.m_VFXCategoryData.m_Type;
		// Only the three override types are handled here; any other VFX type returns silently,
		// without a log line.
		if( t != ModuleEffect.VFXCategory.VFXType.OverrideMaterial
		   && t != ModuleEffect.VFXCategory.VFXType.OverrideShader
		   && t != ModuleEffect.VFXCategory.VFXType.OverrideTint )
		   return;
		
		GameObject g = null;
		// Target and Attacker are taken from this controller's own fields, not from the effect
		// state, so each fails with a logged error and an early return when that field is unset.
		switch( a.m_Effect.m_Affector )
		{
			case ModuleEffect.Affector.User: g = a.m_User; break;
			case ModuleEffect.Affector.Source: g = a.m_Source; break;
			case ModuleEffect.Affector.Target: 
			{
				if( m_Target == null )
				{
					Logging.Logger.Error( GameLog.MODULES, "RemoveOverrideMaterialShaderTint type is: " + t.ToString() + " and m_Affector is target, but target is null" );
					return;
				}
				g = m_Target;
			} break;
			case ModuleEffect.Affector.Attacker:
			{
				if( m_Attacker == null )
				{
					Logging.Logger.Error( GameLog.MODULES, "RemoveOverrideMaterialShaderTint type is: " + t.ToString() + " and m_Affector is Attacker, but Attacker is null" );
					return;
				}
				g = m_Attacker;
			} break;
			// An Area affector has no single object whose materials can be changed, so it logs an
			// error and removes nothing.
			case ModuleEffect.Affector.Area:
			{
				Logging.Logger.Error( GameLog.MODULES, "RemoveOverrideMaterialShaderTint type is: " + t.ToString() + " and m_Affector is area" );
				return;
			}
		}
		
		// GetComponent looks only on g itself, so a MaterialManager on a child object is not found
		// and the method returns after logging.
		MaterialManager mm = g.GetComponent<MaterialManager>();
		if( mm == null )
		{
			Logging.Logger.Error( GameLog.MODULES, "OverrideMaterialShaderTint type is: " + t.ToString() + " and materialManager is null on: " + g.ToString() );
			return;
		}
		
		// The identifier is computed before the debug block because it is logged there and also
		// prefixes every removal key below.
		string identifier = EffectNameGenerator(a);
		if( DebugDetailed() )
		{
			// Both branches log the same effect details; the networked one adds the view ID and
			// the other adds Time.time, and the cast to WelreLia.Ability_Effects prints the GUID's
			// enum name next to its hex value.
			if( uLink.NetworkView.Get( gameObject ) != null )
				Logging.Logger.Info( GameLog.MODULES, "ModuleControllerClient RemoveOverrideMaterialShaderTint: " + ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() + "(0x" + a.m_ModuleGuid.ToString("X") + "). ViewID: " + uLink.NetworkView.Get( gameObject ).viewID.ToString() + " GameObject: " + gameObject.ToString() + " m_InternalGroupIndex: " + a.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + a.m_InternalIndex.ToString() );
			else
				Logging.Logger.Info( GameLog.MODULES, "ModuleControllerClient RemoveOverrideMaterialShaderTint: " + ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() + "(0x" + a.m_ModuleGuid.ToString("X") + "). GameObject: " + gameObject.ToString() + " Time: " + Time.time.ToString() + " m_InternalGroupIndex: " + a.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + a.m_InternalIndex.ToString() );
			
			Logging.Logger.Info( GameLog.MODULES, "type: " + t.ToString() + " m_Affector: " + a.m_Effect.m_Affector.ToString() + " m_ApplyTo:" + a.m_Effect.m_VFXCategoryData.m_ApplyTo.ToString() + " identifier: " + identifier );
		}
		// ApplyTo picks the suffix set. BotOnly uses _Bot, _TV and _PV, WeaponsOnly uses _Weapons
		// and _VWeapons, and BotAndWeapons uses all five; for example, identifier "X" with
		// BotAndWeapons and OverrideTint makes five RemoveTintOverride calls, for "X_Bot" through
		// "X_VWeapons".
		switch( a.m_Effect.m_VFXCategoryData.m_ApplyTo )
		{
			case ModuleEffect.VFXCategory.ApplyTo.BotOnly:
			{
				switch( t )
				{
					case ModuleEffect.VFXCategory.VFXType.OverrideMaterial:
					{
						// Every removal call, whatever the override type, takes its transition
						// duration and frequency from m_MaterialOverrideData.
						mm.RemoveMaterialOverride( identifier + "_Bot", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						mm.RemoveMaterialOverride( identifier + "_TV", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						mm.RemoveMaterialOverride( identifier + "_PV", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
					} break;
					case ModuleEffect.VFXCategory.VFXType.OverrideShader:
					{
						mm.RemoveShaderOverride( identifier + "_Bot", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						mm.RemoveShaderOverride( identifier + "_TV", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						mm.RemoveShaderOverride( identifier + "_PV", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
					} break;
					case ModuleEffect.VFXCategory.VFXType.OverrideTint:
					{
						mm.RemoveTintOverride( identifier + "_Bot", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						mm.RemoveTintOverride( identifier + "_TV", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						mm.RemoveTintOverride( identifier + "_PV", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
					} break;
				}
			} break;
			// The weapon-only case removes just the two weapon keys and leaves any _Bot, _TV or
			// _PV entries in place.
			case ModuleEffect.VFXCategory.ApplyTo.WeaponsOnly:
			{
				switch( t )
				{
					case ModuleEffect.VFXCategory.VFXType.OverrideMaterial:
					{
						mm.RemoveMaterialOverride( identifier + "_Weapons", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						mm.RemoveMaterialOverride( identifier + "_VWeapons", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
					} break;
					case ModuleEffect.VFXCategory.VFXType.OverrideShader:
					{
						mm.RemoveShaderOverride( identifier + "_Weapons", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						mm.RemoveShaderOverride( identifier + "_VWeapons", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
					} break;
					case ModuleEffect.VFXCategory.VFXType.OverrideTint:
					{
						mm.RemoveTintOverride( identifier + "_Weapons", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						mm.RemoveTintOverride( identifier + "_VWeapons", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
					} break;
				}
			} break;
			// This case is the union of the two cases above, so it touches the same five keys that
			// BotOnly and WeaponsOnly touch between them.
			case ModuleEffect.VFXCategory.ApplyTo.BotAndWeapons:
			{
				switch( t )
				{
					case ModuleEffect.VFXCategory.VFXType.OverrideMaterial:
					{
						mm.RemoveMaterialOverride( identifier + "_Bot", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						mm.RemoveMaterialOverride( identifier + "_TV", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						mm.RemoveMaterialOverride( identifier + "_PV", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						mm.RemoveMaterialOverride( identifier + "_Weapons", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						mm.RemoveMaterialOverride( identifier + "_VWeapons", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
					} break;
					case ModuleEffect.VFXCategory.VFXType.OverrideShader:
					{
						mm.RemoveShaderOverride( identifier + "_Bot", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						mm.RemoveShaderOverride( identifier + "_TV", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						mm.RemoveShaderOverride( identifier + "_PV", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						mm.RemoveShaderOverride( identifier + "_Weapons", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						mm.RemoveShaderOverride( identifier + "_VWeapons", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
					} break;
					case ModuleEffect.VFXCategory.VFXType.OverrideTint:
					{
						mm.RemoveTintOverride( identifier + "_Bot", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						mm.RemoveTintOverride( identifier + "_TV", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						mm.RemoveTintOverride( identifier + "_PV", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						mm.RemoveTintOverride( identifier + "_Weapons", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						mm.RemoveTintOverride( identifier + "_VWeapons", a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, a.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
					} break;
				}
			} break;
			// Any other ApplyTo value is logged as an error and removes nothing.
			default:
			{
				Logging.Logger.Error( GameLog.MODULES, "ModuleControllerClient RemoveOverrideMaterialShaderTint type is: " + t.ToString() + " and m_ApplyTo is invalid: " + a.m_Effect.m_VFXCategoryData.m_ApplyTo.ToString() );
			} break;
		}
	}
	
	/// <summary>
	/// AttackerCenter returns a unchanged. Every other PlayedOn value needs a WeaponControl on a:
	/// WeaponLeft gives the left weapon and any other value gives the right weapon. Without that
	/// component the method returns null, which both callers treat as a reason to abort.
	/// </summary>
	GameObject GetGameObjectToUse( GameObject a, PlayedOn b )
	{
		if( b == PlayedOn.AttackerCenter )
		{
			return a;
		}
		
		WeaponControl wc = a.GetComponent<WeaponControl>();
		// The Unity object bool test treats a destroyed WeaponControl the same as a missing one.
		if( wc )
		{
			if( b == PlayedOn.WeaponLeft )
				return wc.GetWeaponLeft();
			return wc.GetWeaponRight();
		}
		
		return null;
	}
	
	/// <summary>
	/// b is the prefab, c the attach-point name, d the world-point-only flag and e the PlayedOn
	/// choice. When d is true the effect is played at a computed position, either the child named c
	/// or the chosen object's own position; when d is false the overload taking the object and the
	/// attach-point name is used. The method returns null when the PlayedOn lookup fails.
	/// </summary>
	VisualEffect PlayVFX( ModuleEffectState a, GameObject b, string c, bool d, PlayedOn e = PlayedOn.AttackerCenter )
	{
		if( DebugDetailed() )
		{
			if( uLink.NetworkView.Get( gameObject ) != null )
				Logging.Logger.Info( GameLog.MODULES, "ModuleControllerClient PlayVFX: " + ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() + "(0x" + a.m_ModuleGuid.ToString("X") + "). ViewID: " + uLink.NetworkView.Get( gameObject ).viewID.ToString() + " GameObject: " + gameObject.ToString() + " m_InternalGroupIndex: " + a.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + a.m_InternalIndex.ToString() );
			else
				Logging.Logger.Info( GameLog.MODULES, "ModuleControllerClient PlayVFX: " + ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() + "(0x" + a.m_ModuleGuid.ToString("X") + "). GameObject: " + gameObject.ToString() + " Time: " + Time.time.ToString() + " m_InternalGroupIndex: " + a.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + a.m_InternalIndex.ToString() );
			
			// The blank-to-empty substitution only shapes the log text; c itself is passed to Play
			// unchanged.
			string attachPoint = c; 
			if( StringHelper.IsNullOrWhiteSpace( attachPoint ) )
				attachPoint = string.Empty;
			
			Logging.Logger.Info( GameLog.MODULES, "prefab: " + b.ToString() + " _attachPoint: " + attachPoint + " bWorldPointOnly:" + d.ToString() + " playedOn: " + e.ToString() );
		}
		
		VisualEffect v = null;
		// There are three spawn sources: an area controller with a target uses the target, an area
		// controller without one uses its own object or the user, and a non-area controller uses
		// its own object.
		if( m_IsArea )
		{
			if( m_Target )
			{
				GameObject t = GetGameObjectToUse( m_Target, e );
				if( t == null )
					return null;
				
				if( d )
				{
					Vector3 p = t.transform.position;
					// If no child named c is found, the position stays at t's own position.
					Transform child = GameObjectExtensions.FindChildTransformByName( t, c, true );
					if( child != null )
						p = child.transform.position;
					
					v = VisualEffect.Play( b, p, 0, t, a.m_Source, null );
				}
				else
				{
					v = VisualEffect.Play( b, t, c, a.m_Source, 0, 1.0f, null );
				}
			}
			else
			{
				// An Area anchor in world-point mode spawns at this controller's own position and
				// ignores both PlayedOn and the attach point.
				if( a.m_Effect.m_VFXCategoryData.m_Anchor == ModuleEffect.Affector.Area && d )
				{
					v = VisualEffect.Play( b, gameObject.transform.position, 0, gameObject, a.m_Source, null );
				}
				else
				{
					GameObject t = GetGameObjectToUse( a.m_User, e );
					if( t == null )
						return null;
					
					if( d )
					{
						Vector3 p = t.transform.position;
						Transform child = GameObjectExtensions.FindChildTransformByName( t, c, true );
						// The area offset and the terrain and raycast corrections apply only when
						// no child named c exists; a matching child position always wins.
						if( child != null )
						{
							p = child.transform.position;
						}
						else
						{
							// A zero offset skips the height adjustment and the raycast entirely,
							// so p stays at t's position.
							if( a.m_Effect.m_AreaCategoryData.m_Offset != Vector3.zero )
							{
								// In Relative mode, z moves along the aim-adjusted forward, x
								// along the aim-adjusted right, and y along t's own up, which is
								// not rotated by the aim. For an offset of (1,2,3), p moves 3
								// units along adjust*forward, 2 along t.up and 1 along
								// adjust*right. Any other offset type adds the offset along the
								// world axes.
								if( a.m_Effect.m_AreaCategoryData.m_OffsetType == ModuleEffect.AreaCategory.OffsetType.Relative )
								{
									// The aim adjustment comes from the user's module controller,
									// not this one, so m_UserModuleController must be set on the
									// state for relative offsets.
									Quaternion adjust = a.m_UserModuleController.GetAimAdjust();
									p = p + adjust * Vector3.forward * a.m_Effect.m_AreaCategoryData.m_Offset.z;
									p = p + t.transform.up * a.m_Effect.m_AreaCategoryData.m_Offset.y;
									p = p + adjust * Vector3.right * a.m_Effect.m_AreaCategoryData.m_Offset.x;
								}
								else
								{
									p = p + a.m_Effect.m_AreaCategoryData.m_Offset;
								}
	
								// The source's faction is passed to both the height adjustment and
								// the raycast that follows.
								Faction f = FactionProvider.GetFaction( a.m_Source, true );
								// p is changed in place by the height adjustment, limited by
								// m_MaxTerrainHeightAdjustment, and the raycast below runs only
								// when this call returns true.
								bool hit = AdjustPositionHeightForTerrainAndObjects( a.m_Effect.m_AreaCategoryData.m_MaxTerrainHeightAdjustment, f, ref p );
								if( hit && !a.m_Effect.m_AreaCategoryData.m_NoRaycastFromBotForOffset )
								{
									RaycastHit raycastHit;
									// The ray starts at GetCenterPosition(t) but its direction and
									// length come from t.transform.position to p. If it hits
									// something along the way, p moves to the hit point, so the
									// effect lands at the first obstruction between the bot and
									// the offset point.
									Vector3 v3 = p - t.transform.position;
									Ray ray = new Ray( GetCenterPosition(t), v3.normalized);
									bool wasHit = SafeRaycasts.RaycastAllIgnoreFaction( ray, v3.magnitude, f, out raycastHit, null, -1f, true, false );
									if( wasHit )
									{
										p = raycastHit.point;
									}
								}
							}
						}
						
						v = VisualEffect.Play( b, p, 0, t, a.m_Source, null );
					}
					else
					{
						// In attached mode, a nonzero offset combined with AttackerCenter and a
						// blank attach point plays the effect on this controller's object instead
						// of the user.
						if( a.m_Effect.m_AreaCategoryData.m_Offset != Vector3.zero
						   && e == PlayedOn.AttackerCenter
						   && StringHelper.IsNullOrWhiteSpace( c ) )
						{
							t = gameObject;
						}
						
						v = VisualEffect.Play( b, t, c, a.m_Source, 0, 1.0f, null );
					}
				}
			}
		}
		else
		{
			// A non-area controller resolves PlayedOn against its own object.
			GameObject t = GetGameObjectToUse( gameObject, e );
			if( t == null )
				return null;
			
			if( d )
			{
				Vector3 p = t.transform.position;
				Transform child = GameObjectExtensions.FindChildTransformByName( t, c, true );
				if( child != null )
					p = child.transform.position;
				
				v = VisualEffect.Play( b, p, 0, t, a.m_Source, null );
			}
			else
			{
				v = VisualEffect.Play( b, t, c, a.m_Source, 0, 1.0f, null );
			}
		}
		
		// The Unity bool test skips the log line when Play returned nothing or a destroyed object.
		if( DebugDetailed() && v )
			Logging.Logger.Info( GameLog.MODULES, "result vfx: " + v.ToString() );
		
		// Severity reshapes the effect through OverrideRange only when the VFX data opts in and an
		// effect was actually created.
		if( v != null && a.m_Effect.m_VFXCategoryData.m_UseSeverityToModifyTimeline )
		{
			v.OverrideRange( a.m_Severity );
		}
		
		return v;
	}
	
	/// <summary>
	/// Plays the prefab on a "from" object chosen by m_Affector and then sets the effect's Target
	/// to a transform on a "to" object chosen by m_Anchor. PlayedOn applies only to the from
	/// object. The method returns null when the prefab is missing, when a required object is
	/// missing, or when Play creates nothing.
	/// </summary>
	VisualEffect SetupBeam( ModuleEffectState a, PlayedOn playedOn = PlayedOn.AttackerCenter )
	{
		GameObject prefab = a.m_Effect.m_VFXCategoryData.m_Prefab;
		string attachPoint = a.m_Effect.m_VFXCategoryData.m_AttachPoint;
		
		if( prefab != null )
		{
			GameObject fromGameObject = null;
			GameObject toGameObject = null;
			
			switch( a.m_Effect.m_Affector )
			{
				case ModuleEffect.Affector.User:  fromGameObject = a.m_User; break;
				case ModuleEffect.Affector.Source: fromGameObject = a.m_Source; break;
				case ModuleEffect.Affector.Target: 
				{
					if( m_Target == null )
					{
						Logging.Logger.Error( GameLog.MODULES, gameObject.name + "ModuleController SetupBeam Affector is Target but User has no target. ModuleGuid: " + ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() + "(0x" + a.m_ModuleGuid.ToString("X") + ")" );
						return null;
					}
					fromGameObject = m_Target;
				} break;
				case ModuleEffect.Affector.Attacker:
				{
					if( m_Attacker == null )
					{
						Logging.Logger.Error( GameLog.MODULES, gameObject.name + "ModuleController SetupBeam Affector is Attacker but User has no Attacker. ModuleGuid: " + ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() + "(0x" + a.m_ModuleGuid.ToString("X") + ")" );
						return null;
					}
					fromGameObject = m_Attacker;
				} break;
				case ModuleEffect.Affector.Area:
				{
					// The Area affector uses the state's area object, but on an area controller
					// whose m_AreaSource is tagged neither "Player" nor "NPC" it uses the area
					// source instead; with no area object it falls back to the user.
					if( a.m_Area )
					{
						fromGameObject = a.m_Area;
						if( m_IsArea )
						{
							if( m_AreaSource != null )
							{
								if( m_AreaSource.tag != "Player" && m_AreaSource.tag != "NPC" )
									fromGameObject = m_AreaSource;
							}
						}
					}
					else
					{
						fromGameObject = a.m_User;
					}
				} break;	
				default:
				{
					Logging.Logger.Error( GameLog.MODULES, gameObject.name + "ModuleController SetupBeam Affector is invalid: " + a.m_Effect.m_Affector.ToString() );
				} break;
			}
			
			// PlayedOn is applied after the affector switch, so a left or right weapon is looked
			// up on whichever from object was chosen above.
			fromGameObject = GetGameObjectToUse( fromGameObject, playedOn );
			if( fromGameObject == null )
				return null;
			
			switch( a.m_Effect.m_VFXCategoryData.m_Anchor )
			{
				case ModuleEffect.Affector.User:  toGameObject = a.m_User; break;
				case ModuleEffect.Affector.Source: toGameObject = a.m_Source; break;
				case ModuleEffect.Affector.Target: 
				{
					if( m_Target == null )
					{
						Logging.Logger.Error( GameLog.MODULES, gameObject.name + "ModuleController SetupBeam VFX Anchor is Target but User has no target. ModuleGuid: " + ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() + "(0x" + a.m_ModuleGuid.ToString("X") + ")" );
						return null;
					}
					toGameObject = m_Target;
				} break;
				case ModuleEffect.Affector.Attacker:
				{
					if( m_Attacker == null )
					{
						Logging.Logger.Error( GameLog.MODULES, gameObject.name + "ModuleController SetupBeam VFX Anchor is Attacker but User has no Attacker. ModuleGuid: " + ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() + "(0x" + a.m_ModuleGuid.ToString("X") + ")" );
						return null;
					}
					toGameObject = m_Attacker;
				} break;
				// Unlike the affector switch, an Area anchor has no fallback to the user and fails
				// when the state has no area object; the same Player/NPC tag rule for swapping in
				// m_AreaSource applies.
				case ModuleEffect.Affector.Area:
				{
					if( a.m_Area == null )
					{
						Logging.Logger.Error( GameLog.MODULES, gameObject.name + "ModuleController SetupBeam VFX Anchor is Area but EffectState has no Area. ModuleGuid: " + ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() + "(0x" + a.m_ModuleGuid.ToString("X") + ")" );
						return null;
					}
					toGameObject = a.m_Area;
					if( m_IsArea )
					{
						if( m_AreaSource != null )
						{
							if( m_AreaSource.tag != "Player" && m_AreaSource.tag != "NPC" )
								toGameObject = m_AreaSource;
						}
					}
				} break;	
				default:
				{
					Logging.Logger.Error( GameLog.MODULES, gameObject.name + "ModuleController SetupBeam VFX Anchor is invalid: " + a.m_Effect.m_Affector.ToString() );
				} break;
			}
			
			// This check catches a to object left null by the User, Source or default anchor cases
			// before the beam is created.
			if( fromGameObject == null || toGameObject == null )
			{
				Logging.Logger.Error( GameLog.MODULES, gameObject.name + "ModuleController SetupBeam from or to is null, so can't create beam" );
				return null;
			}
			
			if( DebugDetailed() )
			{
				if( uLink.NetworkView.Get( gameObject ) != null )
					Logging.Logger.Info( GameLog.MODULES, gameObject.name + "ModuleControllerClient SetupBeam: " + ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() + "(0x" + a.m_ModuleGuid.ToString("X") + "). ViewID: " + uLink.NetworkView.Get( gameObject ).viewID.ToString() + " GameObject: " + gameObject.ToString() + " m_InternalGroupIndex: " + a.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + a.m_InternalIndex.ToString() );
				else
					Logging.Logger.Info( GameLog.MODULES, gameObject.name + "ModuleControllerClient SetupBeam: " + ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() + "(0x" + a.m_ModuleGuid.ToString("X") + "). GameObject: " + gameObject.ToString() + " Time: " + Time.time.ToString() + " m_InternalGroupIndex: " + a.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + a.m_InternalIndex.ToString() );
				
				string attachPointName = attachPoint; 
				if( StringHelper.IsNullOrWhiteSpace( attachPointName ) )
					attachPointName = string.Empty;
				
				Logging.Logger.Info( GameLog.MODULES, "prefab: " + prefab.ToString() + " _attachPoint: " + attachPointName + " playedOn: " + playedOn.ToString() );
			}
			
			// The beam is spawned with the same object-and-attach-point overload that PlayVFX uses
			// in attached mode.
			VisualEffect v = VisualEffect.Play( prefab, fromGameObject, attachPoint, a.m_Source, 0, 1.0f, null );
			if( v )
			{
				Transform t = toGameObject.transform;
				// This default child name is used whenever m_TetherToPoint is blank; if the to
				// object has no child with that name, the beam targets the to object's root
				// transform.
				string pointToFind = "T_SH_spine02J";
				if( !StringHelper.IsNullOrWhiteSpace( a.m_Effect.m_VFXCategoryData.m_TetherToPoint ) )
					pointToFind = a.m_Effect.m_VFXCategoryData.m_TetherToPoint;
				
				Transform child = GameObjectExtensions.FindChildTransformByName( toGameObject, pointToFind, true );
				if( child )
					t = child.transform;
				
				v.Target = t;
				
				// Severity is applied only after Target is set, and only when the VFX data opts
				// in.
				if( a.m_Effect.m_VFXCategoryData.m_UseSeverityToModifyTimeline )
				{
					v.OverrideRange( a.m_Severity );
				}
				
				if( DebugDetailed() )
					Logging.Logger.Info( GameLog.MODULES, "result vfx: " + v.ToString() );
				
				return v;
			}
		}
		else
		{
			// A null prefab is reported only when the module says its assets are loaded; otherwise
			// the method returns null without logging.
			if( ModuleManager.GetModule(a.m_ModuleGuid).AssetsAreLoaded(1) )
			{
				Logging.Logger.Error( GameLog.MODULES, "ModuleControllerClient SetupBeam type is: " + a.m_Effect.m_VFXCategoryData.m_Type.ToString() + " and m_Prefab was null, this won't work.  Module: " + a.m_ModuleGuid.ToString("X") + " is: " + ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() );
			}
		}
		
		return null;
	}
}

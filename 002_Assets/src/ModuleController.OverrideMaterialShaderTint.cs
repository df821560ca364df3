/*
 * Applies a module effect's visual override by choosing a GameObject from the effect's affector,
 * taking that object's MaterialManager, and registering material, shader or tint overrides with
 * it. Control moves in three steps. First, a switch on the affector picks the object or returns
 * early after logging an error. Second, the MaterialManager is looked up and detailed logging runs
 * if it is enabled. Third, a nested switch on m_ApplyTo and the VFX type decides which
 * Add*Override calls run and for which MaterialManager.Type values. Every registration uses one
 * generated identifier plus a fixed suffix per category, and passes a duration of zero.
 */
using UnityEngine;
using System;
using Logging;


public partial class ModuleController : MonoBehaviour {

	/// <summary>
	/// Returns without adding anything when the affector is Target or Attacker and the matching
	/// controller field is null, when it is Area, when the chosen object has no MaterialManager, or
	/// when m_ApplyTo is not one of the three handled values. Otherwise it adds two, three or five
	/// overrides of the kind given by in_Type.
	/// </summary>
	private void OverrideMaterialShaderTint(ModuleEffectState in_EffectState, ModuleEffect.VFXCategory.VFXType in_Type)
	{
		// Starts as null and is set only by the User, Source, Target and Attacker cases below; the
		// Area case returns before anything reads it.
		GameObject l_Target = null;
		// User and Source come from the effect state passed in, while Target and Attacker come
		// from this controller's own m_Target and m_Attacker fields, so the last two depend on
		// controller state set elsewhere.
		switch (in_EffectState.m_Effect.m_Affector)
		{
			case ModuleEffect.Affector.User:
				l_Target = in_EffectState.m_User;
				break;
			case ModuleEffect.Affector.Source:
				l_Target = in_EffectState.m_Source;
				break;
			// Target, from this controller's m_Target, is checked for null here; User and Source
			// are used as they are.
			case ModuleEffect.Affector.Target:
				if (m_Target == null)
				{
					Logger.Error( GameLog.MODULES, "OverrideMaterialShaderTint type is: " +  in_Type.ToString() + " and m_Affector is target, but target is null" );
					return;
				}
				else
				{
					l_Target = m_Target;
				}
				break;
			// Follows the same pattern as Target: a null m_Attacker writes an error naming the VFX
			// type and leaves the method before any lookup or override happens.
			case ModuleEffect.Affector.Attacker:
				if (m_Attacker == null)
				{
					Logger.Error( GameLog.MODULES, "OverrideMaterialShaderTint type is: " +  in_Type.ToString() + " and m_Affector is Attacker, but Attacker is null" );
					return;
				}
				else
				{
					l_Target = m_Attacker;
				}
				break;
			// Area effects always end here with an error log and no override, because this method
			// works on a single GameObject only.
			case ModuleEffect.Affector.Area:
				Logger.Error( GameLog.MODULES, "OverrideMaterialShaderTint type is: " +  in_Type.ToString() + " and m_Affector is area" );
				return;
		}

		// Unity's GetComponent checks only this GameObject and not its children, so the
		// MaterialManager has to sit on the resolved object itself.
		MaterialManager l_MaterialManager = l_Target.GetComponent<MaterialManager>();

		// Without a manager there is nowhere to register overrides, so the error names the target
		// object through ToString and the method returns.
		if(l_MaterialManager == null)
		{
			Logger.Error( GameLog.MODULES, "OverrideMaterialShaderTint type is: " +  in_Type.ToString() + " and materialManager is null on: " + l_Target.ToString() );
			return;
		}

		// Stays at 0.0f for the whole method and is passed as the duration argument to every
		// AddMaterialOverride, AddShaderOverride and AddTintOverride call below.
		float activeDuration = 0.0f;
		// Computed once and reused as the base name for every registration. Each call adds its own
		// suffix, so with a base of "N" the BotAndWeapons case registers N_Bot, N_TV, N_PV,
		// N_Weapons and N_VWeapons: five distinct names for one effect state.
		string identifier = this.EffectNameGenerator( in_EffectState );

		// Controls logging only; the override calls below run the same way whether or not detailed
		// debugging is on.
		if( this.DebugDetailed() )
		{
			// Picks between two message forms. When the GameObject has a uLink NetworkView, its
			// viewID is logged; when it has none, Time.time is logged in its place.
			if( uLink.NetworkView.Get( this.gameObject ) != null )
			{
				// The module GUID is written twice: cast to WelreLia.Ability_Effects for its enum
				// name, and in hexadecimal through the "X" format, so a GUID of 255 prints as
				// "0xFF".
				Logger.Info( GameLog.MODULES, "ModuleControllerClient OverrideMaterialShaderTint: " + (WelreLia.Ability_Effects)in_EffectState.m_ModuleGuid + "(0x" + in_EffectState.m_ModuleGuid.ToString( "X" ) + "). ViewID: " + uLink.NetworkView.Get( this.gameObject ).viewID + " GameObject: " + this.gameObject + " m_InternalGroupIndex: " + in_EffectState.m_InternalGroupIndex + " m_InternalIndex: " + in_EffectState.m_InternalIndex );
			}
			else
			{
				// Same content as the networked message, but with the current Time.time instead of
				// a view ID, because this object has no NetworkView.
				Logger.Info( GameLog.MODULES, "ModuleControllerClient OverrideMaterialShaderTint: " + (WelreLia.Ability_Effects)in_EffectState.m_ModuleGuid + "(0x" + in_EffectState.m_ModuleGuid.ToString( "X" ) + "). GameObject: " + this.gameObject + " Time: " + Time.time + " m_InternalGroupIndex: " + in_EffectState.m_InternalGroupIndex + " m_InternalIndex: " + in_EffectState.m_InternalIndex );
			}
			// Logs in both branches and records the inputs that drive the switch below: the VFX
			// type, affector, apply-to setting and generated identifier.
			Logger.Info( GameLog.MODULES, "type: " + in_Type.ToString() + " m_Affector: " + in_EffectState.m_Effect.m_Affector.ToString() + " m_ApplyTo:" + in_EffectState.m_Effect.m_VFXCategoryData.m_ApplyTo.ToString() + " identifier: " + identifier );
		}

		// The outer switch on m_ApplyTo chooses the set of MaterialManager.Type categories. Each
		// inner switch on in_Type chooses which Add method is called for each of them.
		switch(in_EffectState.m_Effect.m_VFXCategoryData.m_ApplyTo)
		{
			// BotOnly covers three categories, Bot, TransformVehicle and PhysicsVehicle, with the
			// suffixes _Bot, _TV and _PV.
			case ModuleEffect.VFXCategory.ApplyTo.BotOnly:
				// None of the inner switches has a default case, so a VFX type other than
				// OverrideMaterial, OverrideShader or OverrideTint adds nothing and logs nothing.
				switch( in_Type )
				{
					// Material overrides receive the whole m_MaterialOverrideData object rather
					// than separate fields, along with the weapon restriction and the zero
					// duration.
					case ModuleEffect.VFXCategory.VFXType.OverrideMaterial:
						// m_WeaponRestriction is passed even for the Bot and vehicle categories;
						// every Add call in this method receives it.
						l_MaterialManager.AddMaterialOverride( identifier + "_Bot", global::MaterialManager.Type.Bot, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, activeDuration );
						l_MaterialManager.AddMaterialOverride( identifier + "_TV" , global::MaterialManager.Type.TransformVehicle, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, activeDuration );
						l_MaterialManager.AddMaterialOverride( identifier + "_PV", global::MaterialManager.Type.PhysicsVehicle, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, activeDuration );
						break;
					// Shader overrides unpack m_MaterialOverrideData into priority, replacement
					// shader, material to replace, shader to replace, transition duration and
					// frequency. The argument order differs from that of the tint calls, so both
					// need checking if a field is added.
					case ModuleEffect.VFXCategory.VFXType.OverrideShader:
						// In every shader call, the weapon restriction comes second, straight
						// after the priority, and before the shader and material fields.
						l_MaterialManager.AddShaderOverride( identifier + "_Bot", global::MaterialManager.Type.Bot, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Priority, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_ReplacementShader, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_MaterialToReplace, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_ShaderToReplace, activeDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						l_MaterialManager.AddShaderOverride( identifier + "_TV", global::MaterialManager.Type.TransformVehicle, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Priority, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_ReplacementShader, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_MaterialToReplace, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_ShaderToReplace, activeDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						l_MaterialManager.AddShaderOverride( identifier + "_PV", global::MaterialManager.Type.PhysicsVehicle, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Priority, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_ReplacementShader, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_MaterialToReplace, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_ShaderToReplace, activeDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						break;
					// Tint overrides pass the two colours m_TwoToneColourA and m_TwoToneColourB
					// plus the material to replace, and no shader fields. In these calls the
					// weapon restriction comes after the colours.
					case ModuleEffect.VFXCategory.VFXType.OverrideTint:
						l_MaterialManager.AddTintOverride( identifier + "_Bot", global::MaterialManager.Type.Bot, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Priority, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TwoToneColourA, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TwoToneColourB, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_MaterialToReplace, activeDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						l_MaterialManager.AddTintOverride( identifier + "_TV", global::MaterialManager.Type.TransformVehicle, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Priority, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TwoToneColourA, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TwoToneColourB, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_MaterialToReplace, activeDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						l_MaterialManager.AddTintOverride( identifier + "_PV", global::MaterialManager.Type.PhysicsVehicle, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Priority, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TwoToneColourA, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TwoToneColourB, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_MaterialToReplace, activeDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						break;
				}
				break;
			// WeaponsOnly covers two categories, Weapon and VehicleWeapon, with the suffixes
			// _Weapons and _VWeapons.
			case ModuleEffect.VFXCategory.ApplyTo.WeaponsOnly:
				switch( in_Type )
				{
					case ModuleEffect.VFXCategory.VFXType.OverrideMaterial:
						// The _Weapons suffix pairs with Type.Weapon here and in BotAndWeapons, so
						// the same effect state gives the same name in either setting.
						l_MaterialManager.AddMaterialOverride( identifier + "_Weapons", global::MaterialManager.Type.Weapon, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, activeDuration );
						l_MaterialManager.AddMaterialOverride( identifier + "_VWeapons", global::MaterialManager.Type.VehicleWeapon, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, activeDuration );
						break;
					// Shader overrides for weapons take the same arguments as those for the bot,
					// apart from the suffix and the MaterialManager.Type.
					case ModuleEffect.VFXCategory.VFXType.OverrideShader:
						l_MaterialManager.AddShaderOverride( identifier + "_Weapons", global::MaterialManager.Type.Weapon, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Priority, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_ReplacementShader, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_MaterialToReplace, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_ShaderToReplace, activeDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						l_MaterialManager.AddShaderOverride( identifier + "_VWeapons", global::MaterialManager.Type.VehicleWeapon, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Priority, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_ReplacementShader, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_MaterialToReplace, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_ShaderToReplace, activeDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						break;
					// Tint overrides for weapons use the same colour and priority fields as the
					// bot branch, limited to the two weapon categories.
					case ModuleEffect.VFXCategory.VFXType.OverrideTint:
						l_MaterialManager.AddTintOverride( identifier + "_Weapons", global::MaterialManager.Type.Weapon, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Priority, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TwoToneColourA, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TwoToneColourB, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_MaterialToReplace, activeDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						l_MaterialManager.AddTintOverride( identifier + "_VWeapons", global::MaterialManager.Type.VehicleWeapon, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Priority, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TwoToneColourA, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TwoToneColourB, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_MaterialToReplace, activeDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						break;
				}
				break;
			// BotAndWeapons joins the two sets above, making five calls in the order Bot,
			// TransformVehicle, PhysicsVehicle, Weapon, VehicleWeapon. Names and arguments match
			// the single-set cases exactly.
			case ModuleEffect.VFXCategory.ApplyTo.BotAndWeapons:
				switch( in_Type )
				{
					case ModuleEffect.VFXCategory.VFXType.OverrideMaterial:
						// The first three calls here repeat the BotOnly material calls argument
						// for argument; only the two weapon calls that follow are added.
						l_MaterialManager.AddMaterialOverride( identifier + "_Bot", global::MaterialManager.Type.Bot, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, activeDuration );
						l_MaterialManager.AddMaterialOverride( identifier + "_TV" , global::MaterialManager.Type.TransformVehicle, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, activeDuration );
						l_MaterialManager.AddMaterialOverride( identifier + "_PV", global::MaterialManager.Type.PhysicsVehicle, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, activeDuration );
						l_MaterialManager.AddMaterialOverride( identifier + "_Weapons", global::MaterialManager.Type.Weapon, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, activeDuration );
						l_MaterialManager.AddMaterialOverride( identifier + "_VWeapons", global::MaterialManager.Type.VehicleWeapon, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, activeDuration );
						break;
					// The shader branch makes the same five calls in the same order. A change to
					// the shader arguments has to be made in all ten shader calls in this method.
					case ModuleEffect.VFXCategory.VFXType.OverrideShader:
						l_MaterialManager.AddShaderOverride( identifier + "_Bot", global::MaterialManager.Type.Bot, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Priority, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_ReplacementShader, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_MaterialToReplace, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_ShaderToReplace, activeDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						l_MaterialManager.AddShaderOverride( identifier + "_TV", global::MaterialManager.Type.TransformVehicle, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Priority, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_ReplacementShader, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_MaterialToReplace, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_ShaderToReplace, activeDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						l_MaterialManager.AddShaderOverride( identifier + "_PV", global::MaterialManager.Type.PhysicsVehicle, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Priority, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_ReplacementShader, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_MaterialToReplace, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_ShaderToReplace, activeDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						l_MaterialManager.AddShaderOverride( identifier + "_Weapons", global::MaterialManager.Type.Weapon, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Priority, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_ReplacementShader, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_MaterialToReplace, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_ShaderToReplace, activeDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						l_MaterialManager.AddShaderOverride( identifier + "_VWeapons", global::MaterialManager.Type.VehicleWeapon, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Priority, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_ReplacementShader, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_MaterialToReplace, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_ShaderToReplace, activeDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						break;
					// The tint branch makes five calls in the same category order. The eight tint
					// calls elsewhere in the method share this argument order and need to be kept
					// in step with it.
					case ModuleEffect.VFXCategory.VFXType.OverrideTint:
						l_MaterialManager.AddTintOverride( identifier + "_Bot", global::MaterialManager.Type.Bot, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Priority, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TwoToneColourA, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TwoToneColourB, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_MaterialToReplace, activeDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						l_MaterialManager.AddTintOverride( identifier + "_TV", global::MaterialManager.Type.TransformVehicle, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Priority, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TwoToneColourA, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TwoToneColourB, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_MaterialToReplace, activeDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						l_MaterialManager.AddTintOverride( identifier + "_PV", global::MaterialManager.Type.PhysicsVehicle, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Priority, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TwoToneColourA, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TwoToneColourB, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_MaterialToReplace, activeDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						// The weapon tint calls at the end match those in the WeaponsOnly branch,
						// with the same suffixes and the same MaterialManager.Type values.
						l_MaterialManager.AddTintOverride( identifier + "_Weapons", global::MaterialManager.Type.Weapon, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Priority, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TwoToneColourA, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TwoToneColourB, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_MaterialToReplace, activeDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						l_MaterialManager.AddTintOverride( identifier + "_VWeapons", global::MaterialManager.Type.VehicleWeapon, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Priority, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TwoToneColourA, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TwoToneColourB, in_EffectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_MaterialToReplace, activeDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_TransitionDuration, in_EffectState.m_Effect.m_VFXCategoryData.m_MaterialOverrideData.m_Frequency );
						break;
				}
				break;
			// Any other m_ApplyTo value reaches this point after the affector and MaterialManager
			// checks have passed. It logs the value and adds no override.
			default:
				Logger.Error( GameLog.MODULES, "ModuleControllerClient OverrideMaterialShaderTint type is: " +  in_Type.ToString() + " and m_ApplyTo is invalid: " + in_EffectState.m_Effect.m_VFXCategoryData.m_ApplyTo.ToString() );
				break;
		}
	}
}

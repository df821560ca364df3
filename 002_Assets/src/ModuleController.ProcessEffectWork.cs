/*
 * Decides what to do with one module effect's visual on this controller. ProcessEffectWork first
 * works out whether this client may see the visual, using faction, cloaking, sniper view and an
 * override tag. It then drops entries whose weapon restriction the held weapon fails, and finally
 * dispatches on the VFX type. Depending on type, it plays one-shot visuals, registers for-duration
 * visuals, queues or dequeues animation-event visuals, or applies and removes material and weapon
 * overrides. Several types act on an earlier entry of the same module found through
 * FindEffectVFXByGuid; when that returns null the change is skipped, sometimes with an error.
 * EffectNameGenerator builds a text key from an effect state plus this object's network view or
 * game object.
 */
using System.Collections.Generic;
using Logging;
using UnityEngine;
using uLink;
using Module = ModuleData;

public partial class ModuleController : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Acts on the VFX category data of one effect state and returns nothing. An unknown VFX type
    /// or ApplyTo value is logged as an error and otherwise ignored.
    /// </summary>
    public void ProcessEffectWork(ModuleEffectState effectState)
    {
        // PlayVFX receives this local copy. AddOneShotVFXToList reads the same field again from
        // the effect, so both always see the same value.
        bool bWorldPointOnly = effectState.m_Effect.m_VFXCategoryData.m_AtWorldPointOnly;
        ModuleEffect.VFXCategory.VFXType type = effectState.m_Effect.m_VFXCategoryData.m_Type;
        // This faction belongs to the VFX data and is compared with the controller's own m_Faction
        // below.
        Faction vfxFaction = effectState.m_Effect.m_VFXCategoryData.m_Faction;

        // A diagnostic block only: it reads state but changes nothing, so it has no effect on
        // which visuals play.
        if (DebugMediumOrHigher())
        {
            // The uLink view ID is printed when this object has a network view. Otherwise the game
            // object text and current game time identify the entry.
            if (uLink.NetworkView.Get(gameObject) != null)
            {
                Logger.Info(GameLog.MODULES, "ModuleControllerClient ProcessEffectWork: " + ((WelreLia.Ability_Effects)effectState.m_ModuleGuid).ToString() + "(0x" + effectState.m_ModuleGuid.ToString("X") + "). ViewID: " + uLink.NetworkView.Get(gameObject).viewID.ToString() + " GameObject: " + gameObject.ToString() + " m_InternalGroupIndex: " + effectState.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + effectState.m_InternalIndex.ToString());
            }
            else
            {
                Logger.Info(GameLog.MODULES, "ModuleControllerClient ProcessEffectWork: " + ((WelreLia.Ability_Effects)effectState.m_ModuleGuid).ToString() + "(0x" + effectState.m_ModuleGuid.ToString("X") + "). GameObject: " + gameObject.ToString() + " Time: " + Time.time.ToString() + " m_InternalGroupIndex: " + effectState.m_InternalGroupIndex.ToString() + " m_InternalIndex: " + effectState.m_InternalIndex.ToString());
            }

            Logger.Info(GameLog.MODULES, "type: " + type.ToString() + " bWorldPointOnly: " + bWorldPointOnly.ToString() + " vfxFaction: " + vfxFaction.ToString() + " m_Faction: " + m_Faction.ToString() + " m_Behaviours: " + effectState.m_Effect.m_VFXCategoryData.m_Behaviours.ToString());
        }

        // Starts permissive, and each check below can only clear it, except the override tag
        // check, which can set it back. The flag does not end the call. Later steps either return
        // on it (OneShot) or hand it on to the for-duration and tracer helpers.
        bool allowVFXToPlay = true;

        // V-336: don't play visuals to opposite team, if enabled.
        if (vfxFaction != Faction.UNKNOWN && vfxFaction != m_Faction)
        {
            if (DebugDetailed())
            {
                Logger.Info(GameLog.MODULES, "Factions don't match, early out");
            }

            // An effect carrying a faction is hidden from controllers of any other faction, while
            // UNKNOWN shows it to every faction. For example, a faction A effect on a faction B
            // controller clears the flag here.
            allowVFXToPlay = false;
        }

        // V-392: don't render visuals if cloaked, check if proxy is cloaked
        if (m_PlayerControlProxy && m_PlayerControlProxy.IsCloaked())
        {
            if (DebugDetailed())
            {
                Logger.Info(GameLog.MODULES, "Proxy cloaked");
            }

            // These cloak and sniper checks form one if/else-if chain. The area-source check runs
            // only when the own proxy is missing or not cloaked. The sniper check runs only when
            // there is no own proxy and the area case does not apply.
            allowVFXToPlay = false;
        }
        else if (m_IsArea && m_AreaSource != null)
        {
            // V-1232: don't render visuals if the areas source is cloaked.
            PlayerControlProxy sourceProxy = m_AreaSource.GetComponent<PlayerControlProxy>();

            // Only area controllers with a source consult that source's PlayerControlProxy. A
            // source without that component leaves the flag as it was.
            if (sourceProxy != null && sourceProxy.IsCloaked())
            {
                if (DebugDetailed())
                {
                    Logger.Info(GameLog.MODULES, "Area Proxy cloaked");
                }

                allowVFXToPlay = false;
            }
        }
        // V-493: don't render visuals if the local pilot is in sniper mode.
        else if (!m_PlayerControlProxy && m_WeaponControl && ((WeaponControlClient)m_WeaponControl).IsSniperHudActive())
        {
            if (DebugDetailed())
            {
                Logger.Info(GameLog.MODULES, "client in sniper view");
            }

            // The cast requires m_WeaponControl to be a WeaponControlClient whenever there is no
            // own proxy; any other type would throw InvalidCastException.
            allowVFXToPlay = false;
        }

        // V-532, only play cloaked VFX
        if (m_ClientModuleController && !StringExtensions.IsNullOrWhiteSpace(effectState.m_Effect.m_VFXCategoryData.m_VisiblityOverrideTag))
        {
            // Runs after every hiding check so it can undo any of them, forcing visibility back on
            // when the tag is found among effects from effectState.m_Source. It never clears the
            // flag, so without the tag the earlier result stands.
            if (m_ClientModuleController.IsTagPresentInEffects(effectState.m_Effect.m_VFXCategoryData.m_VisiblityOverrideTag, effectState.m_Source, true))
            {
                allowVFXToPlay = true;
            }
        }


        // Override and weapon-VFX modification types skip weapon restriction filtering entirely.
        // When m_WeaponControl is null, every type skips it.
        bool bUpdateRestrictions = true;
        switch (type)
        {
            case ModuleEffect.VFXCategory.VFXType.OverrideMaterial:
            case ModuleEffect.VFXCategory.VFXType.OverrideShader:
            case ModuleEffect.VFXCategory.VFXType.OverrideTint:
            case ModuleEffect.VFXCategory.VFXType.RemoveOverride:
            case ModuleEffect.VFXCategory.VFXType.WeaponVFXModification:
            case ModuleEffect.VFXCategory.VFXType.WeaponVFXModificationRemove:
                bUpdateRestrictions = false;
                break;
        }

        // Each failure path inside this block ends in a return, so an entry that fails its weapon
        // restriction never reaches the type switch below.
        if (bUpdateRestrictions && m_WeaponControl != null)
        {
            bool bWeaponIndexRestriction = false;
            // Index -1 accepts any current weapon index, and any other value must equal
            // m_CurrentWeaponIndex. For example, restriction index 2 while weapon 1 is held leaves
            // this false. Only the Melee, Ranged, Indirect and Tagged checks read it, so All and
            // Current restrictions ignore the index.
            if (effectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction.m_WeaponIndex == -1)
            {
                bWeaponIndexRestriction = true;
            }
            else if (effectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction.m_WeaponIndex == m_WeaponControl.m_CurrentWeaponIndex)
            {
                bWeaponIndexRestriction = true;
            }

            // All and Current never fail this block. Melee, Ranged and Indirect are compared
            // against a category derived from the held weapon. Tagged is handled in the else
            // branch below.
            if (effectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction.m_WeaponType != ModuleEffect.WeaponType.All && effectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction.m_WeaponType != ModuleEffect.WeaponType.Current && effectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction.m_WeaponType != ModuleEffect.WeaponType.Tagged)
            {
                // A category restriction needs weapon data to classify the held weapon. Without
                // it, the entry fails the restriction.
                if (m_WeaponControl.m_CurrentWeaponData == null)
                {
                    // A ForDuration entry not limited to the bot is handed to
                    // AddForDurationWeaponHoldingVFX, with the visibility flag, before returning.
                    // BotOnly entries and other types are simply dropped. The same rule repeats in
                    // both failure paths below.
                    if (type == ModuleEffect.VFXCategory.VFXType.ForDuration && effectState.m_Effect.m_VFXCategoryData.m_ApplyTo != ModuleEffect.VFXCategory.ApplyTo.BotOnly)
                    {
                        AddForDurationWeaponHoldingVFX(effectState, allowVFXToPlay);
                    }

                    if (DebugDetailed())
                    {
                        Logger.Info(GameLog.MODULES, "weapon restriction in use, but no weapon data.");
                    }

                    return;
                }

                // Starts as All, which stays in place for weapon types not listed below; no
                // restriction that reaches here is All, so such a weapon never matches.
                ModuleEffect.WeaponType wt = ModuleEffect.WeaponType.All;
                // Maps the held weapon's WeaponType to a restriction category. Melee, Saw and
                // DualWieldMelee count as Melee, and Beam and SniperRifle as Ranged.
                switch (m_WeaponControl.m_CurrentWeaponData.m_WeaponType)
                {
                    case WeaponType.Melee:
                    case WeaponType.Saw:
                    case WeaponType.DualWieldMelee:
                        wt = ModuleEffect.WeaponType.Melee;
                        break;
                    case WeaponType.Beam:
                    case WeaponType.SniperRifle:
                        wt = ModuleEffect.WeaponType.Ranged;
                        break;
                    case WeaponType.Projectile:
                        {
                            wt = ModuleEffect.WeaponType.Ranged;

                            // A projectile weapon without a prefab, or whose prefab lacks a
                            // Projectile component, stays Ranged. For example, a weapon firing a
                            // Parabolic projectile yields Indirect, so it passes an Indirect
                            // restriction but fails a Ranged one.
                            GameObject pPrefab = m_WeaponControl.m_CurrentWeaponData.m_ProjectilePrefab;
                            if (pPrefab != null)
                            {
                                Projectile pProjectile = pPrefab.GetComponent<Projectile>();
                                if (pProjectile != null && pProjectile.m_Type == Projectile.Type.Parabolic)
                                {
                                    wt = ModuleEffect.WeaponType.Indirect;
                                }
                            }
                            break;
                        }
                }

                // Fails when either the index or the category does not match. Both must pass for
                // the entry to continue to the type switch.
                if (!bWeaponIndexRestriction || wt != effectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction.m_WeaponType)
                {
                    if (type == ModuleEffect.VFXCategory.VFXType.ForDuration && effectState.m_Effect.m_VFXCategoryData.m_ApplyTo != ModuleEffect.VFXCategory.ApplyTo.BotOnly)
                    {
                        AddForDurationWeaponHoldingVFX(effectState, allowVFXToPlay);
                    }

                    if (DebugDetailed())
                    {
                        Logger.Info(GameLog.MODULES, "weapon restriction is type: " + effectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction.m_WeaponType.ToString() + " and you have: " + wt.ToString());
                    }

                    return;
                }
            }
            else if (effectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction.m_WeaponType == ModuleEffect.WeaponType.Tagged)
            {
                // Tagged requires weapon data, an exact tag match and a passing index check. Any
                // one failing takes the same failure path as a category mismatch.
                if (m_WeaponControl.m_CurrentWeaponData == null || m_WeaponControl.m_CurrentWeaponData.m_Tag != effectState.m_Effect.m_VFXCategoryData.m_WeaponRestriction.m_WeaponTag || !bWeaponIndexRestriction)
                {
                    if (type == ModuleEffect.VFXCategory.VFXType.ForDuration && effectState.m_Effect.m_VFXCategoryData.m_ApplyTo != ModuleEffect.VFXCategory.ApplyTo.BotOnly)
                    {
                        AddForDurationWeaponHoldingVFX(effectState, allowVFXToPlay);
                    }

                    if (DebugDetailed())
                    {
                        Logger.Info(GameLog.MODULES, "weapon restriction is tagged and tag's don't match.");
                    }

                    return;
                }
            }
        }

        // Only OneShot returns when the visual is hidden. ForDuration, SwapForDuration and
        // FireTracers pass allowVFXToPlay on, and the remaining types do not consult it.
        switch (type)
        {
            case ModuleEffect.VFXCategory.VFXType.OneShot:
                {
                    // A hidden one-shot is dropped outright, and nothing is recorded for it.
                    if (!allowVFXToPlay)
                    {
                        return;
                    }

                    // Stacking effects play only once the stack reaches the configured minimum.
                    // For example, a minimum of 3 with a current stack of 2 returns here, while a
                    // stack of 3 plays. Non-stacking effects ignore the minimum.
                    if (effectState.m_Effect.m_StackType == ModuleEffect.StackType.Stack && effectState.m_CurrentStackSize < effectState.m_Effect.m_VFXCategoryData.m_MinStackSizeForActivation)
                    {
                        if (DebugDetailed())
                        {
                            Logger.Info(GameLog.MODULES, "not firing as min stack size not met. m_CurrentStackSize: " + effectState.m_CurrentStackSize.ToString() + " m_MinStackSizeForActivation: " + effectState.m_Effect.m_VFXCategoryData.m_MinStackSizeForActivation.ToString());
                        }

                        return;
                    }

                    GameObject prefab = effectState.m_Effect.m_VFXCategoryData.m_Prefab;
                    string attachPoint = effectState.m_Effect.m_VFXCategoryData.m_AttachPoint;
                    // Every behaviour below requires m_Prefab to be set, including Tether and
                    // Orient, whose builders are not given the prefab. Otherwise control goes to
                    // the asset check in the else branch.
                    if (prefab != null)
                    {
                        // The behaviour picks the builder: SetupBeam for Tether, SetupOrient for
                        // Orient, PlayVFX otherwise. ApplyTo picks the targets: BotOnly makes one
                        // call, WeaponsOnly two (left and right), BotAndWeapons three.
                        switch (effectState.m_Effect.m_VFXCategoryData.m_Behaviours)
                        {
                            case ModuleEffect.VFXCategory.VFXBehaviours.Tether:
                                {
                                    switch (effectState.m_Effect.m_VFXCategoryData.m_ApplyTo)
                                    {
                                        case ModuleEffect.VFXCategory.ApplyTo.BotOnly:
                                            {
                                                VisualEffect ve = SetupBeam(effectState, PlayedOn.Bot);
                                                // Each returned effect that tests true is added
                                                // separately. A missing result on one target does
                                                // not stop the others.
                                                if (ve) AddOneShotVFXToList(ve, effectState.m_Effect.m_VFXCategoryData.m_AtWorldPointOnly);

                                                break;
                                            }
                                        case ModuleEffect.VFXCategory.ApplyTo.WeaponsOnly:
                                            {
                                                VisualEffect ve = SetupBeam(effectState, PlayedOn.WeaponLeft);
                                                if (ve) AddOneShotVFXToList(ve, effectState.m_Effect.m_VFXCategoryData.m_AtWorldPointOnly);

                                                ve = SetupBeam(effectState, PlayedOn.WeaponRight);
                                                if (ve) AddOneShotVFXToList(ve, effectState.m_Effect.m_VFXCategoryData.m_AtWorldPointOnly);

                                                break;
                                            }
                                        case ModuleEffect.VFXCategory.ApplyTo.BotAndWeapons:
                                            {
                                                VisualEffect ve = SetupBeam(effectState, PlayedOn.Bot);
                                                if (ve) AddOneShotVFXToList(ve, effectState.m_Effect.m_VFXCategoryData.m_AtWorldPointOnly);

                                                ve = SetupBeam(effectState, PlayedOn.WeaponLeft);
                                                if (ve) AddOneShotVFXToList(ve, effectState.m_Effect.m_VFXCategoryData.m_AtWorldPointOnly);

                                                ve = SetupBeam(effectState, PlayedOn.WeaponRight);
                                                if (ve) AddOneShotVFXToList(ve, effectState.m_Effect.m_VFXCategoryData.m_AtWorldPointOnly);

                                                break;
                                            }
                                        // An ApplyTo value outside the three handled cases plays
                                        // nothing and only logs an error. The Orient and default
                                        // branches below behave the same way.
                                        default:
                                            {
                                                Logger.Error(GameLog.MODULES, "ModuleController ProcessEffectWork m_ApplyTo is invalid: " + effectState.m_Effect.m_VFXCategoryData.m_ApplyTo.ToString());
                                                break;
                                            }
                                    }
                                    break;
                                }
                            case ModuleEffect.VFXCategory.VFXBehaviours.Orient:
                                {
                                    switch (effectState.m_Effect.m_VFXCategoryData.m_ApplyTo)
                                    {
                                        case ModuleEffect.VFXCategory.ApplyTo.BotOnly:
                                            {
                                                VisualEffect ve = SetupOrient(effectState, PlayedOn.Bot);
                                                if (ve) AddOneShotVFXToList(ve, effectState.m_Effect.m_VFXCategoryData.m_AtWorldPointOnly);

                                                break;
                                            }
                                        case ModuleEffect.VFXCategory.ApplyTo.WeaponsOnly:
                                            {
                                                VisualEffect ve = SetupOrient(effectState, PlayedOn.WeaponLeft);
                                                if (ve) AddOneShotVFXToList(ve, effectState.m_Effect.m_VFXCategoryData.m_AtWorldPointOnly);

                                                ve = SetupOrient(effectState, PlayedOn.WeaponRight);
                                                if (ve) AddOneShotVFXToList(ve, effectState.m_Effect.m_VFXCategoryData.m_AtWorldPointOnly);

                                                break;
                                            }
                                        case ModuleEffect.VFXCategory.ApplyTo.BotAndWeapons:
                                            {
                                                VisualEffect ve = SetupOrient(effectState, PlayedOn.Bot);
                                                if (ve) AddOneShotVFXToList(ve, effectState.m_Effect.m_VFXCategoryData.m_AtWorldPointOnly);

                                                ve = SetupOrient(effectState, PlayedOn.WeaponLeft);
                                                if (ve) AddOneShotVFXToList(ve, effectState.m_Effect.m_VFXCategoryData.m_AtWorldPointOnly);

                                                ve = SetupOrient(effectState, PlayedOn.WeaponRight);
                                                if (ve) AddOneShotVFXToList(ve, effectState.m_Effect.m_VFXCategoryData.m_AtWorldPointOnly);

                                                break;
                                            }
                                        default:
                                            {
                                                Logger.Error(GameLog.MODULES, "ModuleController ProcessEffectWork m_ApplyTo is invalid: " + effectState.m_Effect.m_VFXCategoryData.m_ApplyTo.ToString());
                                                break;
                                            }
                                    }
                                    break;
                                }
                            default:
                                {
                                    switch (effectState.m_Effect.m_VFXCategoryData.m_ApplyTo)
                                    {
                                        case ModuleEffect.VFXCategory.ApplyTo.BotOnly:
                                            {
                                                // PlayVFX is the only builder here that takes the
                                                // prefab, attach point and world-point flag
                                                // directly.
                                                VisualEffect ve = PlayVFX(effectState, prefab, attachPoint, bWorldPointOnly, PlayedOn.Bot);
                                                if (ve) AddOneShotVFXToList(ve, effectState.m_Effect.m_VFXCategoryData.m_AtWorldPointOnly);

                                                break;
                                            }
                                        case ModuleEffect.VFXCategory.ApplyTo.WeaponsOnly:
                                            {
                                                VisualEffect ve = PlayVFX(effectState, prefab, attachPoint, bWorldPointOnly, PlayedOn.WeaponLeft);
                                                if (ve) AddOneShotVFXToList(ve, effectState.m_Effect.m_VFXCategoryData.m_AtWorldPointOnly);

                                                ve = PlayVFX(effectState, prefab, attachPoint, bWorldPointOnly, PlayedOn.WeaponRight);
                                                if (ve) AddOneShotVFXToList(ve, effectState.m_Effect.m_VFXCategoryData.m_AtWorldPointOnly);


                                                break;
                                            }
                                        case ModuleEffect.VFXCategory.ApplyTo.BotAndWeapons:
                                            {
                                                VisualEffect ve = PlayVFX(effectState, prefab, attachPoint, bWorldPointOnly, PlayedOn.Bot);
                                                if (ve) AddOneShotVFXToList(ve, effectState.m_Effect.m_VFXCategoryData.m_AtWorldPointOnly);

                                                ve = PlayVFX(effectState, prefab, attachPoint, bWorldPointOnly, PlayedOn.WeaponLeft);
                                                if (ve) AddOneShotVFXToList(ve, effectState.m_Effect.m_VFXCategoryData.m_AtWorldPointOnly);

                                                ve = PlayVFX(effectState, prefab, attachPoint, bWorldPointOnly, PlayedOn.WeaponRight);
                                                if (ve) AddOneShotVFXToList(ve, effectState.m_Effect.m_VFXCategoryData.m_AtWorldPointOnly);
                                                break;
                                            }
                                        default:
                                            {
                                                Logger.Error(GameLog.MODULES, "ModuleController ProcessEffectWork m_ApplyTo is invalid: " + effectState.m_Effect.m_VFXCategoryData.m_ApplyTo.ToString());
                                                break;
                                            }
                                    }
                                    break;
                                }
                        }
                    }
                    else
                    {
                        // With no prefab, an error is logged only once the module's assets report
                        // loaded. Before that, the one-shot is dropped without an error, and
                        // nothing here records it for later.
                        Module m = ModuleManager.GetModule(effectState.m_ModuleGuid);
                        if (m.AssetsAreLoaded(1))
                        {
                            Logger.Error(GameLog.MODULES, "ModuleControllerClient ProcessEffect type is: " + type.ToString() + " and m_Prefab was null, this won't work.  Module: " + effectState.m_ModuleGuid.ToString("X") + " is: " + ((WelreLia.Ability_Effects)effectState.m_ModuleGuid).ToString());
                        }
                    }
                    break;
                }
            // When DoesForDurationVFXAlreadyExist reports true for this effect state, the whole
            // case is skipped and nothing new is created or registered.
            case ModuleEffect.VFXCategory.VFXType.ForDuration:
                {
                    // V-622
                    if (!DoesForDurationVFXAlreadyExist(effectState))
                    {
                        GameObject prefab = effectState.m_Effect.m_VFXCategoryData.m_Prefab;

                        // Below the stack minimum, the entry is still registered through
                        // AddForDurationVFX, with no prefab and Bot as the target, and then the
                        // method returns. For example, a minimum of 2 with a stack of 1 registers
                        // an entry without creating a visual.
                        if (effectState.m_Effect.m_StackType == ModuleEffect.StackType.Stack && effectState.m_CurrentStackSize < effectState.m_Effect.m_VFXCategoryData.m_MinStackSizeForActivation)
                        {
                            AddForDurationVFX(effectState, null, PlayedOn.Bot, allowVFXToPlay, false, null);
                            return;
                        }

                        // Unlike OneShot, a missing prefab while module assets are not yet loaded
                        // still registers the entry, without a prefab. Once assets are loaded, a
                        // missing prefab is logged as an error and nothing is registered.
                        if (prefab != null)
                        {
                            CreateForDurationVFX(effectState, prefab, allowVFXToPlay, false);
                        }
                        else
                        {
                            Module m = ModuleManager.GetModule(effectState.m_ModuleGuid);
                            if (!m.AssetsAreLoaded(1))
                            {
                                AddForDurationVFX(effectState, null, PlayedOn.Bot, allowVFXToPlay, false, null);
                            }
                            else
                            {
                                Logger.Error(GameLog.MODULES, "ModuleControllerClient ProcessEffect type is: " + type.ToString() + " and m_Prefab was null, this won't work.  Module: " + effectState.m_ModuleGuid.ToString("X") + " is: " + ((WelreLia.Ability_Effects)effectState.m_ModuleGuid).ToString());
                            }
                        }
                    }
                    break;
                }
            case ModuleEffect.VFXCategory.VFXType.SwapForDuration:
                {
                    // The target is an earlier entry of the same module, selected by
                    // m_VFXReferenceToChange.
                    ModuleEffectState otherEffect = FindEffectVFXByGuid(effectState.m_ModuleGuid, effectState.m_Effect.m_VFXCategoryData.m_VFXReferenceToChange);
                    if (otherEffect != null)
                    {
                        // The target's orient entry and for-duration visual are removed before the
                        // existence check below, so the old visual is cleared even when no new one
                        // gets created.
                        RemoveFromOrientList(otherEffect);
                        RemoveForDurationVFX(otherEffect, false);

                        if (!DoesForDurationVFXAlreadyExist(effectState))
                        {
                            GameObject prefab = effectState.m_Effect.m_VFXCategoryData.m_Prefab;

                            // From here on, the ForDuration rules repeat: the stack minimum check,
                            // creation from the prefab, and registration without a prefab while
                            // assets are pending.
                            if (effectState.m_Effect.m_StackType == ModuleEffect.StackType.Stack && effectState.m_CurrentStackSize < effectState.m_Effect.m_VFXCategoryData.m_MinStackSizeForActivation)
                            {
                                AddForDurationVFX(effectState, null, PlayedOn.Bot, allowVFXToPlay, false, null);
                                return;
                            }

                            if (prefab != null)
                            {
                                CreateForDurationVFX(effectState, prefab, allowVFXToPlay, false);
                            }
                            else
                            {
                                Module m = ModuleManager.GetModule(effectState.m_ModuleGuid);
                                if (!m.AssetsAreLoaded(1))
                                {
                                    AddForDurationVFX(effectState, null, PlayedOn.Bot, allowVFXToPlay, false, null);
                                }
                                else
                                {
                                    Logger.Error(GameLog.MODULES, "ModuleControllerClient ProcessEffect type is: " + type.ToString() + " and m_Prefab was null, this won't work.  Module: " + effectState.m_ModuleGuid.ToString("X") + " is: " + ((WelreLia.Ability_Effects)effectState.m_ModuleGuid).ToString());
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no target found, nothing is removed or created; only this error is
                        // logged.
                        Logger.Error(GameLog.MODULES, "ModuleControllerClient ProcessEffect type is: " + type.ToString() + " and failed to find index: " + effectState.m_Effect.m_VFXCategoryData.m_VFXReferenceToChange.ToString() + " in Group:" + effectState.m_GroupName);
                    }
                    break;
                }
            case ModuleEffect.VFXCategory.VFXType.ContinueAnimation:
                {
                    // Affects only an existing earlier entry. When none matches the reference, it
                    // does nothing and logs nothing.
                    int reference = effectState.m_Effect.m_VFXCategoryData.m_VFXReferenceToChange;
                    ModuleEffectState otherEffect = FindEffectVFXByGuid(effectState.m_ModuleGuid, reference);
                    if (otherEffect != null)
                    {
                        ContinueAnimationOnForDurationVFX(otherEffect);
                    }
                    break;
                }
            case ModuleEffect.VFXCategory.VFXType.OnAnimationEvent:
                {
                    // A blank event name is treated as a configuration error, and nothing is
                    // queued.
                    if (StringExtensions.IsNullOrWhiteSpace(effectState.m_Effect.m_VFXCategoryData.m_OnAnimationEvent))
                    {
                        Logger.Error(GameLog.MODULES, "ModuleControllerClient ProcessEffect type is: " + type.ToString() + " and m_OnAnimationEvent was null or white space, this won't work.  Module: " + effectState.m_ModuleGuid.ToString("X") + " is: " + ((WelreLia.Ability_Effects)effectState.m_ModuleGuid).ToString());
                    }
                    else
                    {
                        GameObject prefab = effectState.m_Effect.m_VFXCategoryData.m_Prefab;
                        string attachPoint = effectState.m_Effect.m_VFXCategoryData.m_AttachPoint;

                        // AnimationEventVFX is filled field by field without construction, so it
                        // is a struct. Every field, including m_PendingModuleAssets set in both
                        // branches below, must be assigned before it is added, or the code does
                        // not compile.
                        AnimationEventVFX aevfx;
                        aevfx.m_EffectState = effectState;
                        aevfx.m_Prefab = prefab;
                        aevfx.m_AttachPoint = attachPoint;
                        aevfx.m_OnAnimationEvent = effectState.m_Effect.m_VFXCategoryData.m_OnAnimationEvent;

                        // m_PendingModuleAssets marks entries queued without a prefab because the
                        // module's assets were not yet loaded. With assets loaded and still no
                        // prefab, nothing is queued and an error is logged.
                        if (prefab != null)
                        {
                            aevfx.m_PendingModuleAssets = false;
                            // Queued entries wait in m_AnimationEventVFXList; nothing plays at
                            // this point.
                            m_AnimationEventVFXList.Add(aevfx);
                        }
                        else
                        {
                            Module m = ModuleManager.GetModule(effectState.m_ModuleGuid);
                            if (!m.AssetsAreLoaded(1))
                            {
                                aevfx.m_PendingModuleAssets = true;
                                m_AnimationEventVFXList.Add(aevfx);
                            }
                            else
                            {
                                Logger.Error(GameLog.MODULES, "ModuleControllerClient ProcessEffect type is: " + type.ToString() + " and m_Prefab was null, this won't work.  Module: " + effectState.m_ModuleGuid.ToString("X") + " is: " + ((WelreLia.Ability_Effects)effectState.m_ModuleGuid).ToString());
                            }
                        }
                    }
                    break;
                }
            case ModuleEffect.VFXCategory.VFXType.RemoveOnAnimationEvent:
                {
                    // The event name on this entry is the key used to find the target's queued
                    // entry.
                    string onAnimationEvent = effectState.m_Effect.m_VFXCategoryData.m_OnAnimationEvent;
                    if (StringExtensions.IsNullOrWhiteSpace(onAnimationEvent))
                    {
                        Logger.Error(GameLog.MODULES, "ModuleControllerClient ProcessEffect type is: " + type.ToString() + " and m_OnAnimationEvent was null or white space, this won't work.  Module: " + effectState.m_ModuleGuid.ToString("X") + " is: " + ((WelreLia.Ability_Effects)effectState.m_ModuleGuid).ToString());
                    }
                    else
                    {
                        ModuleEffectState otherEffect = FindEffectVFXByGuid(effectState.m_ModuleGuid, effectState.m_Effect.m_VFXCategoryData.m_VFXReferenceToChange);

                        if (otherEffect != null)
                        {
                            if (m_AnimationEventVFXList.Count > 0)
                            {
                                // Walks the queue from the end, so the most recently queued match
                                // is removed, and RemoveAt only shifts entries already visited. At
                                // most one entry is removed per call. It must hold the same effect
                                // state object (reference equality) and the same event name. For
                                // example, with A/Fire, B/Fire, A/Fire, removing A/Fire deletes
                                // the last entry and keeps the first.
                                int index = m_AnimationEventVFXList.Count - 1;

                                while (index >= 0)
                                {
                                    if (ReferenceEquals(m_AnimationEventVFXList[index].m_EffectState, otherEffect))
                                    {
                                        if (m_AnimationEventVFXList[index].m_OnAnimationEvent == onAnimationEvent)
                                        {
                                            m_AnimationEventVFXList.RemoveAt(index);
                                            break;
                                        }
                                    }

                                    --index;
                                }
                            }
                        }
                        else
                        {
                            // A missing target logs an error and leaves the queue unchanged.
                            Logger.Error(GameLog.MODULES, "ModuleControllerClient ProcessEffect type is: " + type.ToString() + " and failed to find reference: " + effectState.m_Effect.m_VFXCategoryData.m_VFXReferenceToChange.ToString() + " in Group:" + effectState.m_GroupName);
                        }
                    }
                    break;
                }
            case ModuleEffect.VFXCategory.VFXType.OverrideMaterial:
            case ModuleEffect.VFXCategory.VFXType.OverrideShader:
            case ModuleEffect.VFXCategory.VFXType.OverrideTint:
                // The three override types go straight to OverrideMaterialShaderTint along with
                // the type, and the visibility flag is not passed.
                OverrideMaterialShaderTint(effectState, type);
                break;
            case ModuleEffect.VFXCategory.VFXType.RemoveOverride:
                {
                    // Like WeaponVFXModificationRemove below, this acts on the earlier entry named
                    // by m_VFXReferenceToChange and silently does nothing when none is found.
                    int vfxReferenceToChange = effectState.m_Effect.m_VFXCategoryData.m_VFXReferenceToChange;
                    ModuleEffectState otherEffect = FindEffectVFXByGuid(effectState.m_ModuleGuid, vfxReferenceToChange);
                    if (otherEffect != null)
                    {
                        RemoveOverrideMaterialShaderTint(otherEffect);
                    }
                    break;
                }
            case ModuleEffect.VFXCategory.VFXType.WeaponVFXModification:
                {
                    // Like the override types, this skipped weapon restriction filtering above and
                    // ignores the visibility flag.
                    AddWeaponVFXModification(effectState);
                    break;
                }
            case ModuleEffect.VFXCategory.VFXType.WeaponVFXModificationRemove:
                {
                    int vfxReferenceToChange = effectState.m_Effect.m_VFXCategoryData.m_VFXReferenceToChange;
                    ModuleEffectState otherEffect = FindEffectVFXByGuid(effectState.m_ModuleGuid, vfxReferenceToChange);
                    if (otherEffect != null)
                    {
                        RemoveWeaponVFXModification(otherEffect);
                    }
                    break;
                }
            case ModuleEffect.VFXCategory.VFXType.FireTracers:
                {
                    // Tracers receive the visibility flag instead of being skipped when the visual
                    // is hidden.
                    AddTracers(effectState, allowVFXToPlay);
                    break;
                }
            default:
                {
                    // Any VFX type without a case here only logs an error.
                    Logger.Error(GameLog.MODULES, "ModuleControllerClient ProcessEffect VFXType is invalid value: " + type.ToString());
                    break;
                }
        }
    }

    /// <summary>
    /// Joins, with underscores, the module guid in hex, effect name, internal group index, internal
    /// index, group name and tag. It then appends this object's network view ID or game object
    /// text, and for Independent stacking the independent index. For example, guid 0x2A, name Burn,
    /// indices 0 and 3, and blank group and tag give 2A_Burn_0_3__ followed by _ and the view ID
    /// text.
    /// </summary>
    private string EffectNameGenerator(ModuleEffectState effectState)
    {
        string groupName = effectState.m_GroupName;
        string tag = effectState.m_Effect.m_Tag;

        // Whitespace-only group names and tags collapse to empty, so a group of one space and an
        // empty group produce the same key. The separators stay, so the field count never changes.
        if (StringExtensions.IsNullOrWhiteSpace(groupName))
        {
            groupName = string.Empty;
        }

        if (StringExtensions.IsNullOrWhiteSpace(tag))
        {
            tag = string.Empty;
        }

        string generatedEffectName = effectState.m_ModuleGuid.ToString("X") +
            "_" +
            effectState.m_Effect.m_EffectName.ToString() +
            "_" +
            effectState.m_InternalGroupIndex.ToString() +
            "_" +
            effectState.m_InternalIndex.ToString() +
            "_" +
            groupName +
            "_" +
            tag;

        // Appending the view ID, or the object text when there is no network view, separates
        // otherwise identical effect states on different controllers.
        if (uLink.NetworkView.Get(gameObject) != null)
        {
            generatedEffectName += "_" + uLink.NetworkView.Get(gameObject).viewID.ToString();
        }
        else
        {
            generatedEffectName += "_" + gameObject.ToString();
        }

        // Independent stacking adds a suffix with the independent index, so two independent
        // instances of one effect get different keys. Other stack types share a single key.
        if (effectState.m_Effect.m_StackType == ModuleEffect.StackType.Independent)
        {
            generatedEffectName += "_Ind" + effectState.m_InternalIndepenentIndex.ToString();
        }

        return generatedEffectName;
    }
}

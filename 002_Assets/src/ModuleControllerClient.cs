/*
 * Plays, hides and removes module visual effects on the client, and gathers active module effects
 * into buff entries for the UI. Entries in m_ForDurationVFXList and m_AnimationEventVFXList can
 * wait until their module's non-critical assets load, and the pending handlers then swap in the
 * real prefab. Visibility comes from cloak, sniper scope, area membership, faction and override
 * tags, and is passed down to associated areas. Weapon VFX modifications are added to or removed
 * from the module controller picked by the effect's affector, keyed by a generated name. A weapon
 * change removes weapon-attached duration VFX and runs each affected effect through
 * ProcessEffectWork again.
 */
using System;
using Logging;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using uLink;
using WelreLia;

/*******************************************************************************
ModuleController
Purpose: Used to play vfx and audio for modules.
*******************************************************************************/
public partial class ModuleController : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Walks the for-duration list from the end, resolving entries that were waiting for assets and
    /// swapping stacked effects whose stack size no longer meets the activation minimum. The loop
    /// ends after the first entry that is swapped or created, so at most one such entry is handled
    /// per call. The rest wait until the method runs again. Radius entries that need no change only
    /// have their rotation updated.
    /// </summary>
    private void HandlePendingForDurationVFX()
    {
        // Goes backward because the remove and add calls below can change this list while it is
        // being walked.
        for (int i = (m_ForDurationVFXList.Count - 1); i >= 0; i--)
        {
            // handle the case that we were waiting for the module assets to load and now we can resolve the right prefab link
            if (m_ForDurationVFXList[i].m_PendingModuleAssets == true)
            {
                ModuleEffectState effectState = m_ForDurationVFXList[i].m_EffectState;

                // effectState can be null if a module effect was applied and then removed before the module assets were loaded
                if (effectState != null)
                {
                    // A missing module or one whose non-critical assets are still loading leaves
                    // the entry pending, and it is checked again on a later pass.
                    ModuleData module = ModuleManager.GetModule(effectState.m_ModuleGuid);
                                                    
                    if ((module != null) && (module.AssetsAreLoaded(ModuleData.LoadPhase.NonCritical)))
                    {
                        // Non-stacking effects pass at once. Stacking ones need the minimum stack
                        // size. With a minimum of 3, a stack of 2 keeps waiting and a stack of 3
                        // goes ahead.
                        if ((effectState.m_Effect.m_StackType != ModuleEffect.StackType.Stack) || effectState.m_CurrentStackSize >= effectState.m_Effect.m_VFXCategoryData.m_MinStackSizeForActivation)
                        {
                            if (m_ForDurationVFXList[i].m_RadiusVFX == true)
                            {
                                // A radius entry is rebuilt by removing its placeholder and adding
                                // it again through AddRadiusVFX, which now finds the loaded
                                // assets.
                                RemoveForDurationVFX(effectState, true);
                                AddRadiusVFX(effectState);

                                // Ends the whole scan, not just this entry.
                                break;
                            }
                            else
                            {
                                GameObject vfxPrefab = null;

                                vfxPrefab = effectState.m_Effect.m_VFXCategoryData.m_Prefab;

                                // With no prefab configured the entry stays pending and no VFX is
                                // created.
                                if (vfxPrefab)
                                {
                                    switch (effectState.m_Effect.m_VFXCategoryData.m_Type)
                                    {
                                        case ModuleEffect.VFXCategory.VFXType.ForDuration:
                                        case ModuleEffect.VFXCategory.VFXType.SwapForDuration:
                                            // Passes on the visibility stored on the pending
                                            // entry, so a VFX created while cloaked or hidden
                                            // starts out hidden.
                                            CreateForDurationVFX(effectState, vfxPrefab, m_ForDurationVFXList[i].m_Visible, true);
                                            // Returns from the whole method after one VFX is
                                            // created. Other VFX types keep the entry pending.
                                            return;
                                    }
                                }
                            }
                        }
                    }              
                }
            }
            else
            {
                ModuleEffectState effectState = m_ForDurationVFXList[i].m_EffectState;

                // Catches a live stacking effect that has dropped below its activation minimum but
                // not to zero. With a minimum of 3, a stack going from 3 to 2 is swapped here,
                // while a stack of 0 is left alone.
                if ((effectState != null) && (effectState.m_CurrentStackSize != 0) && (effectState.m_Effect.m_StackType == ModuleEffect.StackType.Stack) && (effectState.m_CurrentStackSize < effectState.m_Effect.m_VFXCategoryData.m_MinStackSizeForActivation))
                {
                    // The flags are read before the removal, because the entry may not be
                    // reachable after RemoveForDurationVFX.
                    bool radiusVFX = m_ForDurationVFXList[i].m_RadiusVFX;
                    bool visible = m_ForDurationVFXList[i].m_Visible;

                    RemoveForDurationVFX(effectState, radiusVFX);
                    // Adds the entry again with its old visibility and radius flags, on the bot,
                    // so it goes back to waiting for the stack to reach the minimum.
                    AddForDurationVFX(effectState, null, PlayedOn.Bot, visible, radiusVFX);

                    break;
                }
                else if (m_ForDurationVFXList[i].m_RadiusVFX == true)
                {
                    UpdateRadiusVFXRotation(m_ForDurationVFXList[i]);
                }
            }
        }
    }

    private void CloakStatusChange() 
    {
        UpdateVFXVisibilityState();
    }

    /// <summary>
    /// Decides whether every effect VFX on this object is hidden, then sets the render state of
    /// each duration and one-shot VFX whose visibility changed, and pushes the hide decision to
    /// each associated area. The parameter is only read when this controller is an area, and the
    /// parent passes its own hide decision as that value.
    /// </summary>
    private void UpdateVFXVisibilityState(bool inside = false)
    {
        bool cloakedHideAllVFX = false;

        // The order sets precedence: a cloaked player hides everything, an area follows its
        // parent's decision, and with no player proxy an active sniper HUD hides everything.
        if (m_PlayerControlProxy != null && m_PlayerControlProxy.IsCloaked())
        {
            cloakedHideAllVFX = true;
        }
        else if (m_IsArea == true)
        {
            cloakedHideAllVFX = inside;
        }
        // When sniping hide VFX
        else if (m_PlayerControlProxy == null && m_WeaponControl != null && ((WeaponControlClient)m_WeaponControl).IsSniperHudActive() == true)
        {
            cloakedHideAllVFX = true;
        }

        for (int i = 0; i < m_ForDurationVFXList.Count; i++)
        {
            bool show = true;

            // Only non-radius entries are filtered by faction. An effect with a faction other than
            // UNKNOWN shows only to a controller of that same faction.
            if (m_ForDurationVFXList[i].m_RadiusVFX == false && m_ForDurationVFXList[i].m_EffectState != null)
            {
                Faction faction = m_ForDurationVFXList[i].m_EffectState.m_Effect.m_VFXCategoryData.m_Faction;

                if (faction != Faction.UNKNOWN && faction != m_Faction)
                {
                    show = false;
                }
            }

            if (cloakedHideAllVFX == true)
            {
                show = false;
            }

            // Runs last, so a present override tag shows the VFX even when cloak, sniping or
            // faction would hide it. The tag must be present among the effects from the same
            // source.
            if (m_ClientModuleController != null && m_ForDurationVFXList[i].m_EffectState != null)
            {
                if (!StringHelper.IsNullOrWhiteSpace(m_ForDurationVFXList[i].m_EffectState.m_Effect.m_VFXCategoryData.m_VisiblityOverrideTag))
                {
                    if (m_ClientModuleController.IsTagPresentInEffects(m_ForDurationVFXList[i].m_EffectState.m_Effect.m_VFXCategoryData.m_VisiblityOverrideTag, m_ForDurationVFXList[i].m_EffectState.m_Source,true))
                    {
                        show = true;
                    }
                }
            }

            // Only changed entries are written, so calling this again with no change in state does
            // nothing to the VFX.
            if (show != m_ForDurationVFXList[i].m_Visible)
            {
                // The entry is changed through a local copy and stored back into the list at the
                // same index.
                ForDurationVFX forDuratio_tmp = m_ForDurationVFXList[i];
                forDuratio_tmp.m_Visible = show;

                // The stored flag is updated even when the VFX is not active, so a VFX created
                // later can be given the right visibility.
                if (VisualEffect.IsActive(forDuratio_tmp.m_VFX))
                {
                    forDuratio_tmp.m_VFX.SetRenderState(show);
                }

                m_ForDurationVFXList[i] = forDuratio_tmp;
            }
        }

        // One-shot VFX follow only the global hide decision, not faction or override tags.
        for (int i = 0; i < m_OneShotVFXList.Count; i++)
        {
            bool show = true;

            if (cloakedHideAllVFX == true)
            {
                show = false;
            }

            if (show != m_OneShotVFXList[i].m_Visible)
            {
                OneShotVFX oneShot_tmp = m_OneShotVFXList[i];
                oneShot_tmp.m_Visible = show;

                if (VisualEffect.IsActive(oneShot_tmp.m_VFX))
                {
                    oneShot_tmp.m_VFX.SetRenderState(show);
                }

                m_OneShotVFXList[i] = oneShot_tmp;
            }
        }

        for (int i = 0; i < m_AssociatedAreas.Count; i++)
        {
            if (m_AssociatedAreas[i] != null)
            {
                // Each associated area has its own ModuleController in its children. That
                // controller gets this controller's hide decision as its inside argument and
                // passes it down to its own areas.
                ModuleController moduleController = m_AssociatedAreas[i].GetComponentInChildren<ModuleController>();

                if (moduleController != null)
                {
                    moduleController.UpdateVFXVisibilityState(cloakedHideAllVFX);
                }
            }
        }
    }

    /// <summary>
    /// Lets every duration VFX bound to this exact effect state, compared by reference, finish its
    /// animation and then end, and drops those entries from the list. When detailed debug is on, it
    /// logs the module guid both as an Ability_Effects name and in hex, with the view ID when the
    /// object has a network view.
    /// </summary>
    private void ContinueAnimationOnForDurationVFX(ModuleEffectState effectState)
    {
        if (DebugDetailed())
        {

            if (uLink.NetworkView.Get(gameObject) != null)
            {
                Logger.Info(GameLog.MODULES, "ModuleControllerClient ContinueAnimationOnForDurationVFX: " + ((Ability_Effects)effectState.m_ModuleGuid) + "(0x" + effectState.m_ModuleGuid.ToString("X") + "). ViewID: " + uLink.NetworkView.Get(gameObject).viewID + " GameObject: " + gameObject + " m_InternalGroupIndex: " + effectState.m_InternalGroupIndex + " m_InternalIndex: " + effectState.m_InternalIndex);
            }
            else
            {
                Logger.Info(GameLog.MODULES, "ModuleControllerClient ContinueAnimationOnForDurationVFX: " + ((Ability_Effects)effectState.m_ModuleGuid) + "(0x" + effectState.m_ModuleGuid.ToString("X") + "). GameObject: " + gameObject + " Time: " + Time.time + " m_InternalGroupIndex: " + effectState.m_InternalGroupIndex + " m_InternalIndex: " + effectState.m_InternalIndex);
            }
        }

        // Goes backward so that RemoveAt does not skip the entry that follows a removed one.
        for (int i = (m_ForDurationVFXList.Count - 1); i >= 0; i--)
        {
            if (m_ForDurationVFXList[i].m_EffectState == effectState)
            {
                m_ForDurationVFXList[i].m_VFX.ContinueAndKill();
                m_ForDurationVFXList.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Plays every animation-event VFX registered for the event name, not just the first, attached
    /// at each entry's attach point. Entries still waiting for their prefab are skipped and stay in
    /// the list for later events.
    /// </summary>
    public void HandleAnimationEvent(string onEvent)
    {
        Logger.Info(GameLog.MODULES, "ModuleController HandleAnimationEvent: " + onEvent);
        for (int i = 0; i < m_AnimationEventVFXList.Count; i++)
        {
            if (m_AnimationEventVFXList[i].m_OnAnimationEvent == onEvent)
            {
                // Used to exit early...but if animation events are reused we don't want to exit (gecko cape from latching, unlatching, relatching)
                if (m_AnimationEventVFXList[i].m_Prefab == null)
                {
                    continue;
                }

                VisualEffect.Play(m_AnimationEventVFXList[i].m_Prefab, gameObject, m_AnimationEventVFXList[i].m_AttachPoint);
            }
        }
    }

    /// <summary>
    /// Fills in the prefab of pending animation-event entries once their module's non-critical
    /// assets are loaded and the effect's VFX type is OnAnimationEvent. After that
    /// HandleAnimationEvent can play them. Entries that fail any check stay pending, and none are
    /// removed.
    /// </summary>
    private void HandlePendingAnimationEventVFX()
    {
        for (int i = (m_AnimationEventVFXList.Count - 1); i >= 0; i--)
        {
            // handle the case that we were waiting for the module assets to load and now we can resolve the right prefab link
            if (m_AnimationEventVFXList[i].m_PendingModuleAssets == true)
            {
                ModuleEffectState effectState = m_AnimationEventVFXList[i].m_EffectState;

                if (effectState != null)
                {
                    GameObject vfxPrefab = null;
                    ModuleData module = ModuleManager.GetModule(effectState.m_ModuleGuid);
                                                
                    if ((module != null) && (module.AssetsAreLoaded(ModuleData.LoadPhase.NonCritical)))
                    {
                        vfxPrefab = effectState.m_Effect.m_VFXCategoryData.m_Prefab;

                        if (vfxPrefab && (effectState.m_Effect.m_VFXCategoryData.m_Type == ModuleEffect.VFXCategory.VFXType.OnAnimationEvent))
                        {
                            // The entry is updated through a local copy and stored back at the
                            // same index.
                            AnimationEventVFX animationEventVFX = m_AnimationEventVFXList[i];
                            animationEventVFX.m_Prefab = vfxPrefab;
                            animationEventVFX.m_PendingModuleAssets = false;
                            m_AnimationEventVFXList[i] = animationEventVFX;
                        }
                    }
                }                
            }
        }
    }

    /// <summary>
    /// Rebuilds m_AreaTargetList for one area effect, creating the list on first use and clearing
    /// it before each pass so that targets from earlier calls do not remain. Which object tags are
    /// searched depends on the effect's target selection, and ProcessListForTargets fills the list.
    /// </summary>
    private void CalculateAreaTargetList(ModuleEffectState effectState)
    {
        if (m_AreaTargetList == null)
        {
            m_AreaTargetList = new List<UnityEngine.GameObject>();
        }

        m_AreaTargetList.Clear();

        // Source selection searches only the tag group of the effect's source. A source tagged
        // neither Player nor NPC is treated as a TargetBox.
        if (effectState.m_Effect.m_AreaCategoryData.m_TargetSelection == ModuleEffect.AreaCategory.TargetSelection.Source)
        {
            if (effectState.m_Source.tag == "Player")
            {
                ProcessListForTargets("Player", effectState, false);
            }
            else if (effectState.m_Source.tag == "NPC")
            {
                ProcessListForTargets("NPC", effectState, false);          
            }
            else
            {
                ProcessListForTargets("TargetBox", effectState, false);    
            }
        }
        else
        {
            // Any other selection searches players and target boxes only, so NPCs are never
            // gathered on this path.
            ProcessListForTargets("Player", effectState, false);
            ProcessListForTargets("TargetBox", effectState, false);
        }

        if (DebugDetailed())
        {

            if (uLink.NetworkView.Get(gameObject) != null)
            {
                Logger.Info(GameLog.MODULES, "ModuleControllerClient CalculateAreaTargetList: " + m_AreaTargetList.Count + " ViewID: " + uLink.NetworkView.Get(gameObject).viewID + " GameObject: " + gameObject);
            }
            else
            {
                Logger.Info(GameLog.MODULES, "ModuleControllerClient CalculateAreaTargetList: " + m_AreaTargetList.Count + " GameObject: " + gameObject);
            }
        }
    }

    /// <summary>
    /// Returns the first effect in m_Effects with both the given module guid and VFX reference, or
    /// null if none match. The active flag is not checked.
    /// </summary>
    public ModuleEffectState FindEffectVFXByGuid(int moduleGuid, int vfxReference)
    {
        foreach (ModuleEffectState effectState in m_Effects)
        {
            if (effectState.m_ModuleGuid == moduleGuid)
            {
                if (effectState.m_Effect.m_VFXCategoryData.m_VFXReference == vfxReference)
                {
                    return effectState;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Builds the buff entries shown in the UI. Active, stacked, non-VFX effects are merged into
    /// ModulePairing entries, one per module, or one per module and source for source-dependent
    /// stacks. Each pairing then becomes one moduleInfo entry. Independent effects are counted
    /// against the number of timed effects in their group, so one entry covers each full set of
    /// them.
    /// </summary>
    public void SetupUIModuleInfo(ref UIModuleInfo moduleInfo)
    {
        List<ModulePairing> modulePairing = new List<ModulePairing>();

        for (int i = 0; i < m_Effects.Count; i++)
        {
            ModuleEffectState effectState = m_Effects[i];

            // Skips inactive effects, effects with a stack of zero or less, and effects tagged
            // "VFX", which never make a UI entry.
            if (!effectState.m_Active || effectState.m_CurrentStackSize <= 0 || effectState.m_Effect.m_Tag == "VFX")
            {
                continue;
            }

            int maxTotal = 0;
            float duration = 0.0f;

            // maxTotal counts the group's non-VFX effects with a positive duration, and duration
            // is the longest of them. A group with timed effects of 5 and 8 and one untimed effect
            // gives maxTotal 2 and duration 8.
            for (int j = 0; j < effectState.m_Group.m_Effects.Count; j++)
            {
                if (effectState.m_Group.m_Effects[j].m_Tag != "VFX" && effectState.m_Group.m_Effects[j].m_Duration.m_Val1 > 0)
                {
                    if (effectState.m_Group.m_Effects[j].m_Duration.m_Val1 > duration)
                    {
                        duration = effectState.m_Group.m_Effects[j].m_Duration.m_Val1;
                    }

                    maxTotal++;
                }
            }

            bool found = false;

            foreach (ModulePairing pair in modulePairing)
            {
                // Matches an existing pairing by module guid alone, also needing the same source
                // when the stack depends on the source. The newest matching effect's stack size
                // replaces the stored one.
                if (pair.effectState.m_ModuleGuid == effectState.m_ModuleGuid)
                {
                    if (!effectState.m_StackSourceDependent || pair.effectState.m_Source == effectState.m_Source)
                    {
                        pair.stackSize = effectState.m_CurrentStackSize;

                        // If MC is running, the running total continuosly increases as all effects internal group index's are different...this causes
                        // the following effects to be removed
                        if (effectState.m_Effect.m_StackType == ModuleEffect.StackType.Independent)
                        {
                            // With maxTotal 2, the first independent effect makes a pairing with
                            // runningTotal 1 and the second raises it to 2 and joins it. The third
                            // raises it to 3, which is more than 2, so this pairing is passed
                            // over. If no later pairing takes the effect, it starts a new one.
                            pair.runningTotal++;

                            if (pair.runningTotal > pair.maxTotal)
                            {
                                // Moves to the next pairing, not the next effect, so found stays
                                // false unless a later pairing matches.
                                continue;
                            }
                        }

                        found = true;
                        break;
                    }
                }
            }

            if (found == true)
            {
                continue;
            }

            int moduleGuid = effectState.m_ModuleGuid;
            int internalGroupIndex = effectState.m_InternalGroupIndex;
            int internalGroupSize = effectState.m_CurrentStackSize;

            found = false;

            // For stacking types, looks for a pairing with the same module guid and internal group
            // index and takes this effect's stack size.
            if (effectState.m_Effect.m_StackType != ModuleEffect.StackType.Independent)
            {
                foreach (ModulePairing pair in modulePairing)
                {
                    if (pair.moduleGuid == moduleGuid && pair.internalGroupIndex == internalGroupIndex)
                    {
                        if (!effectState.m_StackSourceDependent || pair.effectState.m_Source == effectState.m_Source)
                        {
                            if (internalGroupSize != pair.stackSize)
                            {
                                pair.stackSize = internalGroupSize;
                            }

                            found = true;
                        }
                        else
                        {
                            // Do Nothing. This should not happen as this situation would be Stack+SourceDependent and
                            // by stacking different sources on top of each other an effect could start at 0
                        }
                    }
                }
            }

            if (found == true)
                continue;

            // A new pairing keeps this effect as the one whose data the UI entry is built from,
            // with runningTotal starting at 1.
            ModulePairing m = new ModulePairing();
            m.moduleGuid = moduleGuid;
            m.internalGroupIndex = internalGroupIndex;
            m.stackSize = internalGroupSize;
            m.effectState = effectState;
            m.runningTotal = 1;
            m.maxTotal = maxTotal;
            m.duration = duration;

            modulePairing.Add(m);
        }

        foreach (ModulePairing pair in modulePairing)
        {
            ModuleEffectState effectState = pair.effectState;
            // Writes the merged stack size back into the representative effect state, so this
            // changes live state as well as building UI data.
            effectState.m_CurrentStackSize = pair.stackSize;
            ModuleData module = ModuleManager.GetModule(effectState.m_ModuleGuid);
            float duration = pair.duration;
            string[] moduleTags = new string[0];
			TextID moduleName = TextID.Unassigned;
			TextID moduleDescription = TextID.Unassigned;
			TextID moduleCategory = TextID.Unassigned;
			TextID moduleShortCategory = TextID.Unassigned;
            GameObject source = effectState.m_Source;
            int buffIconGroupUid = -1;
            int buffIconGenericGroupUid = -1;

            bool isAssist = false;

            // A module tagged PassiveEffect only gets its buff name and description. Both icon IDs
            // stay -1 and the tag list stays empty.
            if (module.ContainsTag("PassiveEffect"))
            {
                // this module is both an assist and a passiveeffect, only assist the passiveeffect
                isAssist = true;
                moduleName = module.m_BuffName;
                moduleDescription = module.m_BuffDescription;
            }

            if (!isAssist)
            {
                // The module's own buff icon and texts come first and the group's are the
                // fallback. If neither icon ID is valid, the icon stays -1 and the texts stay
                // Unassigned.
                if (UidUtils.IsUidValid<int>(module.m_BuffIcon))
                {
                    buffIconGroupUid = module.m_BuffIcon;
                    moduleName = module.m_BuffName;
                    moduleDescription = module.m_BuffDescription;
                    moduleCategory = module.m_BuffCategory;
                    moduleShortCategory = module.m_BuffShortCategory;
                }
                else if (UidUtils.IsUidValid<int>(effectState.m_Group.m_BuffIcon))
                {
                    buffIconGroupUid = effectState.m_Group.m_BuffIcon;
                    moduleDescription = effectState.m_Group.m_BuffDescription;
                    moduleName = effectState.m_Group.m_BuffName;
                    moduleCategory = effectState.m_Group.m_BuffCategory;
                    moduleShortCategory = effectState.m_Group.m_BuffShortCategory;
                }

                moduleTags = effectState.m_Group.m_Tags;

                // The generic icon is chosen on its own, so it may come from the group even when
                // the main icon came from the module.
                if (UidUtils.IsUidValid<int>(module.m_BuffIconGeneric))
                {
                    buffIconGenericGroupUid = module.m_BuffIconGeneric;
                }
                else if (UidUtils.IsUidValid<int>(effectState.m_Group.m_BuffIconGeneric))
                {
                    buffIconGenericGroupUid = effectState.m_Group.m_BuffIconGeneric;
                }
            }

            moduleInfo.AddEntry(source, moduleName, moduleDescription, moduleCategory, moduleShortCategory, buffIconGroupUid, buffIconGenericGroupUid, duration, effectState, moduleTags, isAssist);
        }
    }

    /// <summary>
    /// Adds an entry that turns the VFX toward the given object on each UpdateOrientList pass.
    /// Duplicates are not checked, so the same effect can be added more than once, and
    /// RemoveFromOrientList removes all of its entries together.
    /// </summary>
    private void AddToOrientList(ModuleEffectState effectState, VisualEffect vfx, GameObject orientToGameObject)
    {
        OrientVFX orientVfx;

        orientVfx.m_EffectState = effectState;
        orientVfx.m_OrientTo = orientToGameObject;
        orientVfx.m_VFX = vfx;

        if (DebugDetailed())
        {
            if (uLink.NetworkView.Get(gameObject) != null)
            {
                Logger.Info(GameLog.MODULES, "ModuleControllerClient AddToOrientList: " + ((Ability_Effects)effectState.m_ModuleGuid) + "(0x" + effectState.m_ModuleGuid.ToString("X") + "). ViewID: " + uLink.NetworkView.Get(gameObject).viewID + " GameObject: " + gameObject + " m_InternalGroupIndex: " + effectState.m_InternalGroupIndex + " m_InternalIndex: " + effectState.m_InternalIndex);
            }
            else
            {
                Logger.Info(GameLog.MODULES, "ModuleControllerClient AddToOrientList: " + ((Ability_Effects)effectState.m_ModuleGuid) + "(0x" + effectState.m_ModuleGuid.ToString("X") + "). GameObject: " + gameObject + " Time: " + Time.time + " m_InternalGroupIndex: " + effectState.m_InternalGroupIndex + " m_InternalIndex: " + effectState.m_InternalIndex);
            }

            Logger.Info(GameLog.MODULES, "vfx: " + vfx + " orientTo: " + orientToGameObject);
        }

        // Add the entry
        m_OrientVFXList.Add(orientVfx);
    }

    /// <summary>
    /// Removes every orient entry whose effect state is this exact instance, going backward so
    /// RemoveAt does not skip entries. An effect with no entries is a no-op apart from logging.
    /// </summary>
    private void RemoveFromOrientList(ModuleEffectState effectState)
    {
        if (DebugDetailed())
        {
            if (uLink.NetworkView.Get(gameObject) != null)
            {
                Logger.Info(GameLog.MODULES, "ModuleControllerClient RemoveFromOrientList: " + ((Ability_Effects)effectState.m_ModuleGuid) + "(0x" + effectState.m_ModuleGuid.ToString("X") + "). ViewID: " + uLink.NetworkView.Get(gameObject).viewID + " GameObject: " + gameObject + " m_InternalGroupIndex: " + effectState.m_InternalGroupIndex + " m_InternalIndex: " + effectState.m_InternalIndex);
            }
            else
            {
                Logger.Info(GameLog.MODULES, "ModuleControllerClient RemoveFromOrientList: " + ((Ability_Effects)effectState.m_ModuleGuid) + "(0x" + effectState.m_ModuleGuid.ToString("X") + "). GameObject: " + gameObject + " Time: " + Time.time + " m_InternalGroupIndex: " + effectState.m_InternalGroupIndex + " m_InternalIndex: " + effectState.m_InternalIndex);
            }
        }

        // Search to see if the entry is stored in our list and remove it if it exists
        for (int i = (m_OrientVFXList.Count - 1); i >= 0; i--)
        {
            if (m_OrientVFXList[i].m_EffectState == effectState)
            {
                // Remove the vfx
                m_OrientVFXList.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Points each active orient VFX along the normalized direction from the VFX to its target.
    /// Entries whose target was destroyed or whose VFX is no longer active are skipped but stay in
    /// the list.
    /// </summary>
    private void UpdateOrientList()
    {
        for (int i = 0; i < m_OrientVFXList.Count; i++)
        {
            VisualEffect vfx = m_OrientVFXList[i].m_VFX;
            GameObject orientToGameObject = m_OrientVFXList[i].m_OrientTo;

            if (orientToGameObject != null && VisualEffect.IsActive(vfx))
            {
                Vector3 direction = (orientToGameObject.transform.position - vfx.gameObject.transform.position).normalized;

                vfx.gameObject.transform.localRotation = Vector3Extensions.AlignToDir(direction);
            }            
        }
    }

    /// <summary>
    /// True if any effect in m_Effects has this module guid, whether or not it is active or
    /// stacked.
    /// </summary>
    private bool EffectPresentWithUid(int moduleGuid)
    {
        for (int i = 0; i < m_Effects.Count; i++)
        {
            if (m_Effects[i].m_ModuleGuid == moduleGuid)
            {
                return true;
            }
        }

        return false;
    }

    private void PlayAudio(int moduleGuid)
    {
    }

    private void StopAudio(int moduleGuid)
    {
    }

    /// <summary>
    /// Stops and drops each active one-shot VFX attached to this object. VFX placed at a world
    /// point keep playing. Inactive attached entries are left for CleanUpOneShotVFXList.
    /// </summary>
    public void TransformStarted()
    {
        // Iterate in reverse order because we might remove item from list.
        for (int i = (m_OneShotVFXList.Count - 1); i >= 0; --i)
        {
            if (!m_OneShotVFXList[i].m_WorldPoint)
            {
                if (VisualEffect.IsActive(m_OneShotVFXList[i].m_VFX))
                {
                    m_OneShotVFXList[i].m_VFX.Stop(false, false);
                    m_OneShotVFXList.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Drops one-shot entries whose VFX is no longer active, which keeps the list from growing as
    /// effects finish.
    /// </summary>
    private void CleanUpOneShotVFXList()
    {
        // Iterate in reverse order because we might remove item from list.
        for (int i = (m_OneShotVFXList.Count - 1); i >= 0; --i)
        {
            if (!VisualEffect.IsActive(m_OneShotVFXList[i].m_VFX))
            {
                m_OneShotVFXList.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// The hitmark is cleared on the proxy HUD only when no remaining effect still carries that
    /// hitmark type, so one of several overlapping effects ending leaves it showing.
    /// </summary>
    private void HandleEffectWithHitmarkRemoved(ModuleEffectGroup.ModuleHitmark hitmarkType)
    {
        if (!IsHitmarkPresentInEffects(hitmarkType))
        {
            if (m_ProxyHUDComponent)
            {
                m_ProxyHUDComponent.SendCustomHitmark(hitmarkType, false, gameObject);
            }
        }
    }

    /// <summary>
    /// Finds every effect whose duration VFX sits on the left or right weapon, removes those VFX
    /// and their orient entries, and then runs each effect through ProcessEffectWork again so it
    /// can come back on the new weapon.
    /// </summary>
    public void WeaponChange()
    {
        List<ModuleEffectState> effectsToRemove = new List<ModuleEffectState>();

        // check all of the currently playing for duration fx, rounding up the ones that are weapon vfx
        for (int i = 0; i < m_ForDurationVFXList.Count; i++)
        {
            // Effects are collected first, without duplicates, so the removals below do not change
            // m_ForDurationVFXList while it is being walked. An effect with VFX on both weapons is
            // handled once.
            if (m_ForDurationVFXList[i].m_PlayedOn == PlayedOn.WeaponLeft || m_ForDurationVFXList[i].m_PlayedOn == PlayedOn.WeaponRight)
            {
                if (effectsToRemove.Contains(m_ForDurationVFXList[i].m_EffectState) == false)
                {
                    effectsToRemove.Add(m_ForDurationVFXList[i].m_EffectState);
                }
            }
        }

        for (int i = 0; i < effectsToRemove.Count; i++)
        {
            // remove the effect
            RemoveForDurationVFX(effectsToRemove[i], false);
            RemoveFromOrientList(effectsToRemove[i]);

            // then process possibility of the effect needing to be applied again in this new weapon context
            ProcessEffectWork(effectsToRemove[i]);
        }
    }

    /// <summary>
    /// Network call telling this client that an entity was spawned, giving its view ID and the tag
    /// to teleport to. Destroyed entities are pruned first. A view ID with no NetworkView on this
    /// client is ignored.
    /// </summary>
    [RPC]
    private void SpawnedEntityRPC(uLink.NetworkViewID instanceViewID, string teleportToTag)
    {
        CleanUpSpawnedEntities();

        uLink.NetworkView instanceNetworkView = uLink.NetworkView.Find(instanceViewID);

        if (instanceNetworkView != null)
        {
            SpawnedEntity entity;
            entity.m_Instance = instanceNetworkView.gameObject;
            entity.m_TeleportToTag = teleportToTag;
            m_SpawnedEntities.Add(entity);
        }
    }

    /// <summary>
    /// Removes entries whose instance now compares equal to null, which in Unity includes destroyed
    /// GameObjects. It goes backward so RemoveAt does not skip entries.
    /// </summary>
    private void CleanUpSpawnedEntities()
    {
        // Iterate in reverse order because we might remove item from list.
        for (int i = (m_SpawnedEntities.Count - 1); i >= 0; --i)
        {
            if (m_SpawnedEntities[i].m_Instance == null)
            {
                m_SpawnedEntities.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Adds a weapon VFX modification entry to the module controller that the effect's affector
    /// names, which may be another object's controller. The entry is keyed by EffectNameGenerator's
    /// name. Wrong VFX type, missing data, an unresolved controller or a name already present each
    /// log an error and add nothing.
    /// </summary>
    private void AddWeaponVFXModification(ModuleEffectState EffectState)
    {
        if (EffectState.m_Effect.m_VFXCategoryData.m_Type != ModuleEffect.VFXCategory.VFXType.WeaponVFXModification)
        {
            Logger.Error(GameLog.MODULES, "AddWeaponVFXModification type is: " + EffectState.m_Effect.m_VFXCategoryData.m_Type);
            return;
        }

        if (EffectState.m_Effect.m_VFXCategoryData.m_WeaponVFXModificationData == null)
        {
            Logger.Error(GameLog.MODULES, "AddWeaponVFXModification m_WeaponVFXModificationData is null");
            return;
        }

        ModuleController moduleController = null;

        switch (EffectState.m_Effect.m_Affector)
        {
            case ModuleEffect.Affector.User:
                moduleController = EffectState.m_UserModuleController;
                break;

            case ModuleEffect.Affector.Source:
                moduleController = EffectState.m_SourceModuleController;
                break;

            case ModuleEffect.Affector.Target:
            
                if (m_Target == null)
                {
                    Logger.Error(GameLog.MODULES, "AddWeaponVFXModification m_Affector is target, but target is null");
                    return;
                }

                moduleController = m_TargetModuleController;
                break;

            case ModuleEffect.Affector.Attacker:

                if (m_Attacker == null)
                {
                    Logger.Error(GameLog.MODULES, "AddWeaponVFXModification m_Affector is Attacker, but Attacker is null");
                    return;
                }

                moduleController = m_AttackerModuleController;
                break;

            // Area has no controller here, so the error is logged and the null check below
            // returns.
            case ModuleEffect.Affector.Area:
                Logger.Error(GameLog.MODULES, "AddWeaponVFXModification m_Affector is area");
                break;

            default:
                break;
        }

        if (moduleController == null)
        {
            Logger.Error(GameLog.MODULES, "AddWeaponVFXModification m_Affector is: " + EffectState.m_Effect.m_Affector + " but module controller wasn't found");
            return;
        }

        string name = EffectNameGenerator(EffectState);

        if (DebugDetailed())
        {
            if (uLink.NetworkView.Get(gameObject) != null)
            {
                Logger.Info(GameLog.MODULES, "ModuleControllerClient AddWeaponVFXModification: " + ((Ability_Effects)EffectState.m_ModuleGuid) + "(0x" + EffectState.m_ModuleGuid.ToString("X") + "). ViewID: " + uLink.NetworkView.Get(gameObject).viewID + " GameObject: " + gameObject + " m_InternalGroupIndex: " + EffectState.m_InternalGroupIndex + " m_InternalIndex: " + EffectState.m_InternalIndex);
            }
            else
            {
                Logger.Info(GameLog.MODULES, "ModuleControllerClient AddWeaponVFXModification: " + ((Ability_Effects)EffectState.m_ModuleGuid) + "(0x" + EffectState.m_ModuleGuid.ToString("X") + "). GameObject: " + gameObject + " Time: " + Time.time + " m_InternalGroupIndex: " + EffectState.m_InternalGroupIndex + " m_InternalIndex: " + EffectState.m_InternalIndex);
            }

            Logger.Info(GameLog.MODULES, " m_Affector: " + EffectState.m_Effect.m_Affector + " identifier: " + name);
        }

        // Names must be unique in the target controller's list, because removal finds the entry by
        // this name.
        if (moduleController.FindExistingWeaponVFXModification(name) != -1)
        {
            Logger.Error(GameLog.MODULES, "AddWeaponVFXModification identifier: " + name + " already present in list, can't add twice");
            return;
        }

        ModuleController.WeaponVFXData entry;

        entry.m_Name = name;
        entry.m_Data = EffectState.m_Effect.m_VFXCategoryData.m_WeaponVFXModificationData;
        entry.m_Prefab = EffectState.m_Effect.m_VFXCategoryData.m_Prefab;
        entry.m_ModuleGuid = EffectState.m_ModuleGuid;
        entry.m_VFXCategoryData = EffectState.m_Effect.m_VFXCategoryData;

        moduleController.AddWeaponVFXData(entry);
    }

    /// <summary>
    /// Undoes AddWeaponVFXModification by finding the controller the same way and removing the
    /// entry with the same generated name. Unlike adding, an inactive VFX category or a different
    /// VFX type returns quietly. Missing data, an unresolved controller or a name not found are
    /// logged as errors.
    /// </summary>
    private void RemoveWeaponVFXModification(ModuleEffectState EffectState)
    {
        if (EffectState.m_Effect.m_VFXCategoryData.m_Active == false)
        {
            return;
        }

        if (EffectState.m_Effect.m_VFXCategoryData.m_Type != ModuleEffect.VFXCategory.VFXType.WeaponVFXModification)
        {
            return;
        }

        if (EffectState.m_Effect.m_VFXCategoryData.m_WeaponVFXModificationData == null)
        {
            Logger.Error(GameLog.MODULES, "RemoveWeaponVFXModification m_WeaponVFXModificationData is null: " + ((Ability_Effects)EffectState.m_ModuleGuid).ToString());
            return;
        }

        ModuleController moduleController = null;

        switch (EffectState.m_Effect.m_Affector)
        {
            case ModuleEffect.Affector.User:
                moduleController = EffectState.m_UserModuleController;
                break;

            case ModuleEffect.Affector.Source:
                moduleController = EffectState.m_SourceModuleController;
                break;

            case ModuleEffect.Affector.Target:

                if (m_Target == null)
                {
                    Logger.Error(GameLog.MODULES, "RemoveWeaponVFXModification m_Affector is target, but target is null moduleGuid: " + ((Ability_Effects)EffectState.m_ModuleGuid).ToString());
                    return;
                }

                moduleController = m_TargetModuleController;
                break;

            case ModuleEffect.Affector.Attacker:

                if (m_Attacker == null)
                {
                    Logger.Error(GameLog.MODULES, "RemoveWeaponVFXModification m_Affector is Attacker, but Attacker is null moduleGuid: " + ((Ability_Effects)EffectState.m_ModuleGuid).ToString());
                    return;
                }

                moduleController = m_AttackerModuleController;
                break;

            case ModuleEffect.Affector.Area:
                Logger.Error(GameLog.MODULES, "RemoveWeaponVFXModification m_Affector is area: " + ((Ability_Effects)EffectState.m_ModuleGuid).ToString());
                break;

            default:
                break;
        }

        if (moduleController == null)
        {
            Logger.Error(GameLog.MODULES, "RemoveWeaponVFXModification m_Affector is: " + EffectState.m_Effect.m_Affector + " but module controller wasn't found: " + ((Ability_Effects)EffectState.m_ModuleGuid).ToString());
            return;
        }

        string name = EffectNameGenerator(EffectState);

        if (DebugDetailed())
        {
            if (uLink.NetworkView.Get(gameObject) != null)
            {
                Logger.Info(GameLog.MODULES, "ModuleControllerClient RemoveWeaponVFXModification: " + ((Ability_Effects)EffectState.m_ModuleGuid) + "(0x" + EffectState.m_ModuleGuid.ToString("X") + "). ViewID: " + uLink.NetworkView.Get(gameObject).viewID + " GameObject: " + gameObject + " m_InternalGroupIndex: " + EffectState.m_InternalGroupIndex + " m_InternalIndex: " + EffectState.m_InternalIndex);
            }
            else
            {
                Logger.Info(GameLog.MODULES, "ModuleControllerClient RemoveWeaponVFXModification: " + ((Ability_Effects)EffectState.m_ModuleGuid) + "(0x" + EffectState.m_ModuleGuid.ToString("X") + "). GameObject: " + gameObject + " Time: " + Time.time + " m_InternalGroupIndex: " + EffectState.m_InternalGroupIndex + " m_InternalIndex: " + EffectState.m_InternalIndex);
            }

            Logger.Info(GameLog.MODULES, " m_Affector: " + EffectState.m_Effect.m_Affector + " identifier: " + name);
        }

        // The lookup resolves the controller and generates the name the same way as when adding,
        // so the same effect state finds its own entry.
        int index = moduleController.FindExistingWeaponVFXModification(name);

        if (index == -1)
        {
            Logger.Error(GameLog.MODULES, "RemoveWeaponVFXModification identifier: " + name + " not found in list, can't remove.");
            return;
        }

        moduleController.RemoveWeaponVFXData(index);
    }

    public void AddWeaponVFXData(WeaponVFXData entry)
    {
        m_WeaponVFXData.Add(entry);
    }

    /// <summary>
    /// Indexes at or past the end of the list are ignored. Valid indexes come from
    /// FindExistingWeaponVFXModification.
    /// </summary>
    public void RemoveWeaponVFXData(int index)
    {
        if (index < m_WeaponVFXData.Count)
        {
            m_WeaponVFXData.RemoveAt(index);
        }
    }

    /// <summary>
    /// Returns the index of the first entry with this exact name, or -1. Adding and removing both
    /// use -1 to mean the name is absent.
    /// </summary>
    public int FindExistingWeaponVFXModification(string name)
    {
        for (int i = 0; i < m_WeaponVFXData.Count; i++)
        {
            if (m_WeaponVFXData[i].m_Name == name)
            {
                return i;
            }
        }

        return -1;
    }
}

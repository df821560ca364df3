/*
 * Answers questions about the effect list m_Effects held by a ModuleController: whether a tag or
 * hitmark is present, how many stacks carry it, and whether an effect's conditional currently
 * passes. PassConditional is the main consumer. Most of its cases call AreTagsPresentInEffects on
 * this, the user, the source or the target controller, while others read health, weapon state,
 * grounding, form or distances between world positions. ConditionalRequiredForEachAreaTarget tells
 * which conditionals depend on the current target. DoChecksAndAddToAreaTargetList fills
 * m_AreaTargetList, gating each candidate by tags on the candidate's own controller and by a
 * multi-point raycast. The tag counters share three member lists as scratch space for
 * de-duplication, cleared at the start of every single-tag count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Logging;

public partial class ModuleController : MonoBehaviour
{
    /// <summary>
    /// Adds a candidate to m_AreaTargetList at most once. A hit on a TargetBox collider stands for
    /// its parent object, so the parent is checked and stored; any other tag uses the hit object
    /// itself. A candidate whose own ModuleController carries one of aTags is left out entirely,
    /// because both the raycast and the add sit under !RaycastBypass. Otherwise FriendlyFire adds
    /// it without a raycast. Without FriendlyFire it is added only when m_MultiPointRaycast exists
    /// and its check from Origin for aFaction succeeds.
    /// </summary>
    private void DoChecksAndAddToAreaTargetList(string aTag, GameObject aObject, bool FriendlyFire, Vector3 Origin, Faction aFaction, string[] aTags)
    {
        if (aTag == "TargetBox")
        {
            // The Contains check keeps the list free of duplicates when several TargetBox children
            // of one parent are reported.
            if (!(m_AreaTargetList.Contains(aObject.transform.parent.gameObject)))
            {
                bool RaycastBypass = false;
                // A null or empty aTags turns off the tag check, so every new candidate goes on to
                // the raycast step.
                if (aTags != null)
                {
                    // if tags you could bypass raycast by having one of the following tags
                    if (aTags.Length > 0)
                    {
                        // GetComponentInChildren also searches the parent object itself, so a
                        // controller on the root or on any child is found.
                        ModuleController m = aObject.transform.parent.gameObject.GetComponentInChildren<ModuleController>();
                        if (m != null)
                        {
                            // AreTagsPresentInEffects only considers active effects, from any
                            // source, and skips blank entries in aTags.
                            if (m.AreTagsPresentInEffects(aTags))
                            {
                                RaycastBypass = true;
                            }
                        }
                    }
                }

                if (!RaycastBypass)
                {
                    // The impact point returned by the raycast is not used here; it only satisfies
                    // the out parameter.
                    Vector3 ImpactPosition = Vector3.zero;
                    // The || short-circuits, so with FriendlyFire no raycast is made at all;
                    // without FriendlyFire, a null m_MultiPointRaycast means the candidate is not
                    // added.
                    if (FriendlyFire || (m_MultiPointRaycast != null && m_MultiPointRaycast.DoRayCastCheck(aObject.transform.parent.gameObject, Origin, aFaction, 0.0f, out ImpactPosition, MultiPointRaycast.TargetInfo.RaycastSource.Other, true)))
                    {
                        m_AreaTargetList.Add(aObject.transform.parent.gameObject);
                        if (DebugDetailed())
                        {
                            Logger.Info(GameLog.MODULES, "g: " + aObject.transform.parent.gameObject.ToString() + " passed raycast");
                        }
                    }
                }
            }
        }
        else
        {
            // Same sequence as the TargetBox branch, applied to the hit object directly rather
            // than to its parent.
            if (!(m_AreaTargetList.Contains(aObject)))
            {

                bool RaycastBypass = false;
                if (aTags != null)
                {
                    // if tags you could bypass raycast by having one of the following tags
                    if (aTags.Length > 0)
                    {
                        ModuleController m = aObject.GetComponentInChildren<ModuleController>();
                        if (m != null)
                        {
                            if (m.AreTagsPresentInEffects(aTags))
                            {
                                RaycastBypass = true;
                            }
                        }
                    }
                }

                if (!RaycastBypass)
                {
                    Vector3 ImpactPosition = Vector3.zero;
                    if (FriendlyFire || (m_MultiPointRaycast != null && m_MultiPointRaycast.DoRayCastCheck(aObject, Origin, aFaction, 0.0f, out ImpactPosition, MultiPointRaycast.TargetInfo.RaycastSource.Other, true)))
                    {
                        m_AreaTargetList.Add(aObject);
                        if (DebugDetailed())
                        {
                            Logger.Info(GameLog.MODULES, "g: " + aObject.ToString() + " passed raycast");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true as soon as any non-blank entry of aTags matches an active effect, from any
    /// source, on this controller. A null or empty array, or one holding only blank strings, gives
    /// false. Example: { "", "Stun" } skips the empty entry and returns whatever
    /// IsTagPresentInEffects("Stun") returns.
    /// </summary>
    public bool AreTagsPresentInEffects(string[] aTags)
    {
        if (aTags != null)
        {
            for(int ii = 0;ii < aTags.Length; ii++)
            {
                // Null, empty or whitespace entries are skipped rather than compared.
                if (StringExtensions.IsNullOrWhiteSpace(aTags[ii]))
                {
                    continue;
                }
                if (IsTagPresentInEffects(aTags[ii]) == true)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Searches m_Effects in order and returns on the first match. Each effect is checked in three
    /// places: its group's m_Tags, then its effect's single m_Tag, then its effect's m_Tags. A
    /// non-null Source narrows the search to effects applied by that object. ActiveOnly false also
    /// accepts inactive effects. Comparison is ordinal string equality, so case must match exactly.
    /// </summary>
    public bool IsTagPresentInEffects(string aTag, GameObject Source = null, bool ActiveOnly = true)
    {
        // go through each link
        for (int ii = 0; ii < m_Effects.Count; ii++)
        {
            // A null Source accepts every entry; otherwise only effects whose m_Source is that
            // exact object are examined.
            if (Source == null || Source == m_Effects[ii].m_Source)
            {
                if (ActiveOnly == false || (m_Effects[ii].m_Active == true))
                {
                    // go through each tag
                    for (int jj = 0; jj < m_Effects[ii].m_Group.m_Tags.Length; jj++)
                    {
                        if (m_Effects[ii].m_Group.m_Tags[jj] == aTag)
                        {
                            if (DebugDetailed())
                            {
                                Logger.Info(GameLog.MODULES, "ModuleController IsTagPresentInEffects: " + aTag + " found");
                            }
                            return true;
                        }
                    }

                    // A match on the single m_Tag returns without the detailed log that the two
                    // array matches write.
                    if (m_Effects[ii].m_Effect.m_Tag == aTag)
                    {
                        // found
                        return true;
                    }

                    for (int jj = 0; jj < m_Effects[ii].m_Effect.m_Tags.Length; jj++)
                    {
                        if (m_Effects[ii].m_Effect.m_Tags[jj] == aTag)
                        {
                            if (DebugDetailed())
                            {
                                Logger.Info(GameLog.MODULES, "ModuleController IsTagPresentInEffects: " + aTag + " found");
                            }
                            return true;
                        }
                    }
                }
            }
        }

        // Reached only when no examined effect carries the tag, including when m_Effects is empty.
        if (DebugDetailed())
        {
            Logger.Info(GameLog.MODULES, "ModuleController IsTagPresentInEffects: " + aTag + " not found");
        }

        return false;
    }

    /// <summary>
    /// Scans three parallel lists that CountTagsPresentInEffects fills together, where entry ii of
    /// each list describes one registered combination. The result is true only when group, source
    /// and independent index all match at the same position. The same group from another source, or
    /// with another index, is therefore not a duplicate. The three lists must stay the same length,
    /// or the indexing runs out of range.
    /// </summary>
    private bool GroupAlreadyCounted(ModuleEffectGroup aGroup, GameObject aSource, int nIndependentValue, ref List<ModuleEffectGroup> aGroupsAlreadyCounted, ref List<GameObject> aGroupsAlreadyCountedSource, ref List<int> aGroupsAlreadyCountedIndependentValue)
    {
        for (int ii = 0; ii < aGroupsAlreadyCounted.Count; ii++)
        {
            if (aGroupsAlreadyCounted[ii] == aGroup)
            {
                if (aGroupsAlreadyCountedSource[ii] == aSource)
                {
                    if (aGroupsAlreadyCountedIndependentValue[ii] == nIndependentValue)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Sums m_CurrentStackSize over effects that carry aTag, so the result counts stacks, not
    /// effects. InSourceOnly limits the scan to one source object. Only a match through a group tag
    /// registers the combination, so later effects sharing its group, source and independent index
    /// are skipped; matches through the effect's own tags register nothing. Example: two effects of
    /// group G from source S, index 0, stack 3 each, with "Burn" only in G's tags. The first adds 3
    /// and registers; the second is skipped, giving 3.
    /// </summary>
    public int CountTagsPresentInEffects(string aTag, GameObject aSource, bool StackFromOtherSources = true, GameObject InSourceOnly = null)
    {
        // The de-duplication lists are reset on every call, so each count starts with nothing
        // registered and the array overload de-duplicates per tag, not across tags.
        m_GroupsAlreadyCounted.Clear();
        m_GroupsAlreadyCountedSource.Clear();
        m_GroupsAlreadyCountedIndependentValue.Clear();

        int nCount = 0;
        // go through each link
        for (int ii = 0; ii < m_Effects.Count; ii++)
        {
            // bTagFound is reset for each effect, so each effect adds its stack at most once per
            // call.
            bool bTagFound = false;

            if (InSourceOnly == null || InSourceOnly == m_Effects[ii].m_Source)
            {
                // With StackFromOtherSources true this filter passes everything. With it false, an
                // effect passes if it is not source dependent or if aSource applied it. Example:
                // aSource A and an effect from source B with m_StackSourceDependent true gives
                // exclusion.
                if (StackFromOtherSources == true || (m_Effects[ii].m_StackSourceDependent == false || aSource == m_Effects[ii].m_Source))
                {
                    // Skips every effect whose group, source and independent index were already
                    // registered by an earlier group-tag match in this call.
                    if (GroupAlreadyCounted(m_Effects[ii].m_Group, m_Effects[ii].m_Source, m_Effects[ii].m_InternalIndepenentIndex, ref m_GroupsAlreadyCounted, ref m_GroupsAlreadyCountedSource, ref m_GroupsAlreadyCountedIndependentValue) == false)
                    {
                        // The effect's own m_Tag is checked first; a match here skips the
                        // group-tag loop, so the group is not registered.
                        if (m_Effects[ii].m_Effect.m_Tag == aTag)
                        {
                            bTagFound = true;
                        }
                        if (bTagFound == false)
                        {
                            // go through each tag
                            for (int jj = 0; jj < m_Effects[ii].m_Group.m_Tags.Length; jj++)
                            {
                                if (m_Effects[ii].m_Group.m_Tags[jj] == aTag)
                                {
                                    bTagFound = true;
                                    // Registration is keyed on group, source and index together,
                                    // so later effects with the same combination are skipped as
                                    // duplicates.
                                    if (GroupAlreadyCounted(m_Effects[ii].m_Group, m_Effects[ii].m_Source, m_Effects[ii].m_InternalIndepenentIndex, ref m_GroupsAlreadyCounted, ref m_GroupsAlreadyCountedSource, ref m_GroupsAlreadyCountedIndependentValue) == false)
                                    {
                                        // The three Adds happen together so the parallel lists
                                        // stay aligned for GroupAlreadyCounted.
                                        m_GroupsAlreadyCounted.Add(m_Effects[ii].m_Group);
                                        m_GroupsAlreadyCountedSource.Add(m_Effects[ii].m_Source);
                                        m_GroupsAlreadyCountedIndependentValue.Add(m_Effects[ii].m_InternalIndepenentIndex);
                                    }
                                    // The break stops the group-tag loop at the first match, so
                                    // the combination is registered once per effect.
                                    break;
                                }
                            }
                        }

                        if (bTagFound == false)
                        {
                            // The effect's m_Tags array is the last place checked, and a match
                            // here is not registered either.
                            for (int jj = 0; jj < m_Effects[ii].m_Effect.m_Tags.Length; jj++)
                            {
                                if (m_Effects[ii].m_Effect.m_Tags[jj] == aTag)
                                {
                                    bTagFound = true;
                                    break;
                                }
                            }
                        }

                        if (bTagFound == true)
                        {
                            // Adds the effect's current stack size, so an effect with zero stacks
                            // contributes nothing even when it carries the tag.
                            nCount += m_Effects[ii].m_CurrentStackSize;
                        }
                    }
                }
            }
        }
        if (DebugDetailed())
        {
            Logger.Info(GameLog.MODULES, "ModuleController CountTagsPresentInEffects: " + aTag + " nCount: " + nCount);
        }

        return nCount;
    }

    /// <summary>
    /// Sums the single-tag count for each non-blank entry, so an effect carrying two of the
    /// requested tags is counted once per tag. Example: tags { "A", "B" } and one effect with stack
    /// 2 tagged with both gives 2 + 2 = 4. A null array gives 0.
    /// </summary>
    public int CountTagsPresentInEffects(string[] aTags, GameObject aSource, bool StackFromOtherSources = true, GameObject InSourceOnly = null)
    {
        if (aTags == null)
        {
            return 0;
        }

        int nCount = 0;
        for(int ii = 0;ii < aTags.Length; ii++)
        {
            if (StringExtensions.IsNullOrWhiteSpace(aTags[ii]))
            {
                continue;
            }
            nCount += CountTagsPresentInEffects(aTags[ii], aSource, StackFromOtherSources, InSourceOnly);
        }

        return nCount;
    }

    /// <summary>
    /// Counts effect entries whose m_ModuleGuid equals the given value, one per entry, regardless
    /// of stack size, active state or source.
    /// </summary>
    public int CountModuleGuidPresentInEffects(int nModuleEffectGuid)
    {
        int nCount = 0;
        // go through each link
        for (int ii = 0; ii < m_Effects.Count; ii++)
        {
            if (m_Effects[ii].m_ModuleGuid == nModuleEffectGuid)
            {
                nCount++;
            }
        }

        return nCount;
    }

    /// <summary>
    /// Tells whether an effect's conditional must be evaluated against each area target separately,
    /// because its outcome depends on which object is the target. An inactive conditional gives
    /// false. The on-target tag conditions and the target form conditions always give true. The two
    /// distance conditions give true only when the affector or the anchor is the target. Every
    /// other condition type gives false.
    /// </summary>
    private bool ConditionalRequiredForEachAreaTarget(ModuleEffectState aEffect)
    {
        if (aEffect.m_Effect.m_ConditionalCategoryData.m_Active == false)
        {
            return false;
        }

        switch (aEffect.m_Effect.m_ConditionalCategoryData.m_Type)
        {
            case ModuleEffect.ConditionalCategory.Condition.DistanceBetweenAffectorAndAnchorGreater:
            case ModuleEffect.ConditionalCategory.Condition.DistanceBetweenAffectorAndSpawnedEntityGreater:
                {
                    // With neither end set to Target, the positions PassConditional reads do not
                    // involve m_Target, so one evaluation serves every target.
                    if (aEffect.m_Effect.m_Affector == ModuleEffect.Affector.Target || aEffect.m_Effect.m_Anchor == ModuleEffect.Anchor.Target)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            case ModuleEffect.ConditionalCategory.Condition.EffectPresentOnTarget:
            case ModuleEffect.ConditionalCategory.Condition.EffectNotPresentOnTarget:
            case ModuleEffect.ConditionalCategory.Condition.TargetInRobotForm:
            case ModuleEffect.ConditionalCategory.Condition.TargetInVehicleForm:
                return true;
        }

        return false;
    }

    /// <summary>
    /// Evaluates an effect's conditional and returns whether the effect may apply now; an inactive
    /// conditional passes. Each case reads a different subject: the user's controller, this
    /// controller, the effect's source, or this controller's m_Target and m_TargetModuleController.
    /// Those target fields must therefore hold the intended target when a target condition is
    /// evaluated. Condition types with no case in the switch pass.
    /// </summary>
    private bool PassConditional(ModuleEffectState aEffect)
    {
        if (aEffect.m_Effect.m_ConditionalCategoryData.m_Active == false)
        {
            // no conditional required to pass
            return true;
        }

        // The repeat timer is reloaded before the result is known, so it is reset on every
        // evaluation of an active conditional, whether that evaluation passes or fails.
        aEffect.m_ConditionalCheckTimer = aEffect.m_Effect.m_ConditionalCategoryData.m_RepeatCheckTick;

        if (DebugMediumOrHigher())
        {
            // The view id is logged only when this object has a network view; otherwise the same
            // line is written without it.
            if (uLink.NetworkView.Get(gameObject) != null)
            {
                Logger.Info(GameLog.MODULES, "ModuleController PassConditional: " + ((WelreLia.Ability_Effects)aEffect.m_ModuleGuid) + "(0x" + aEffect.m_ModuleGuid.ToString("X") + "). m_InternalGroupIndex: " + aEffect.m_InternalGroupIndex + " m_InternalIndex: " + aEffect.m_InternalIndex + " ViewID: " + uLink.NetworkView.Get(gameObject).viewID + " GameObject: " + gameObject);
            }
            else
            {
                Logger.Info(GameLog.MODULES, "ModuleController PassConditional: " + ((WelreLia.Ability_Effects)aEffect.m_ModuleGuid) + "(0x" + aEffect.m_ModuleGuid.ToString("X") + "). m_InternalGroupIndex: " + aEffect.m_InternalGroupIndex + " m_InternalIndex: " + aEffect.m_InternalIndex + " GameObject: " + gameObject);
            }
            Logger.Info(GameLog.MODULES, "Type: " + aEffect.m_Effect.m_ConditionalCategoryData.m_Type);

            if (aEffect.m_Effect.m_ConditionalCategoryData.m_Tags != null)
            {
                for (int ii = 0; ii < aEffect.m_Effect.m_ConditionalCategoryData.m_Tags.Length; ii++)
                {
                    if (StringExtensions.IsNullOrWhiteSpace(aEffect.m_Effect.m_ConditionalCategoryData.m_Tags[ii]))
                    {
                        continue;
                    }
                    Logger.Info(GameLog.MODULES, "Tag " + ii.ToString() + ": " + aEffect.m_Effect.m_ConditionalCategoryData.m_Tags[ii]);
                }
            }
        }

        switch (aEffect.m_Effect.m_ConditionalCategoryData.m_Type)
        {
            // EffectPresent looks at the user's controller, whereas EffectPresentOnUser further
            // down looks at this controller.
            case ModuleEffect.ConditionalCategory.Condition.EffectPresent:
                if (DebugDetailed())
                {
                    Logger.Info(GameLog.MODULES, "result: " + aEffect.m_UserModuleController.AreTagsPresentInEffects(aEffect.m_Effect.m_ConditionalCategoryData.m_Tags));
                }
                return aEffect.m_UserModuleController.AreTagsPresentInEffects(aEffect.m_Effect.m_ConditionalCategoryData.m_Tags);
            case ModuleEffect.ConditionalCategory.Condition.EffectNotPresent:
                if (DebugDetailed())
                {
                    Logger.Info(GameLog.MODULES, "result: " + !aEffect.m_UserModuleController.AreTagsPresentInEffects(aEffect.m_Effect.m_ConditionalCategoryData.m_Tags));
                }
                return !aEffect.m_UserModuleController.AreTagsPresentInEffects(aEffect.m_Effect.m_ConditionalCategoryData.m_Tags);
            // Passes while health is strictly below MaxHealth scaled by the configured value at
            // m_SpecialIndex. Example: MaxHealth 800 and a value of 0.25 give a threshold of 200,
            // so health 199 passes and 200 fails. Health is read from this controller's
            // m_HealthComponent.
            case ModuleEffect.ConditionalCategory.Condition.RemainingHealth:
                {
                    if (DebugDetailed())
                    {
                        Logger.Info(GameLog.MODULES, "Health: " + m_HealthComponent.Health + " LessThan: " + m_HealthComponent.MaxHealth * aEffect.m_Effect.m_ConditionalCategoryData.m_Value[aEffect.m_SpecialIndex]);
                    }
                    if (m_HealthComponent.Health < (m_HealthComponent.MaxHealth * aEffect.m_Effect.m_ConditionalCategoryData.m_Value[aEffect.m_SpecialIndex]))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            // Both hold-to-drain conditions fail when the user has no WeaponControl, so in that
            // case they are not simple opposites.
            case ModuleEffect.ConditionalCategory.Condition.WhileHoldToDrain:
                {
                    WeaponControl wc = aEffect.m_User.GetComponent<WeaponControl>();
                    if (wc)
                    {
                        if (DebugDetailed())
                        {
                            Logger.Info(GameLog.MODULES, "result: " + wc.OverheatFiring());
                        }
                        return wc.OverheatFiring();
                    }
                    else
                    {
                        if (DebugDetailed())
                        {
                            Logger.Info(GameLog.MODULES, "result: false");
                        }
                        return false;
                    }
                }
            case ModuleEffect.ConditionalCategory.Condition.WhileNotHoldToDrain:
                {
                    WeaponControl wc = aEffect.m_User.GetComponent<WeaponControl>();
                    if (wc)
                    {
                        if (DebugDetailed())
                        {
                            Logger.Info(GameLog.MODULES, "result: " + wc.OverheatFiring());
                        }
                        return !wc.OverheatFiring();
                    }
                    else
                    {
                        if (DebugDetailed())
                        {
                            Logger.Info(GameLog.MODULES, "result: false");
                        }
                        return false;
                    }
                }
            // Both the target object and its controller must exist, and Unity's object truth test
            // also treats destroyed objects as absent. Without them, both the present and
            // not-present variants fail.
            case ModuleEffect.ConditionalCategory.Condition.EffectPresentOnTarget:
                {
                    if (m_Target && m_TargetModuleController)
                    {
                        if (DebugDetailed())
                        {
                            Logger.Info(GameLog.MODULES, "result: " + m_TargetModuleController.AreTagsPresentInEffects(aEffect.m_Effect.m_ConditionalCategoryData.m_Tags));
                        }
                        return m_TargetModuleController.AreTagsPresentInEffects(aEffect.m_Effect.m_ConditionalCategoryData.m_Tags);
                    }
                    else
                    {
                        if (DebugDetailed())
                        {
                            Logger.Info(GameLog.MODULES, "result: false - no target");
                        }
                        return false;
                    }
                }
            case ModuleEffect.ConditionalCategory.Condition.EffectNotPresentOnTarget:
                {
                    if (m_Target && m_TargetModuleController)
                    {
                        if (DebugDetailed())
                        {
                            Logger.Info(GameLog.MODULES, "result: " + !m_TargetModuleController.AreTagsPresentInEffects(aEffect.m_Effect.m_ConditionalCategoryData.m_Tags));
                        }
                        return !m_TargetModuleController.AreTagsPresentInEffects(aEffect.m_Effect.m_ConditionalCategoryData.m_Tags);
                    }
                    else
                    {
                        if (DebugDetailed())
                        {
                            Logger.Info(GameLog.MODULES, "result: false - no target");
                        }
                        return false;
                    }
                }
            // Same rule as the target variants, using the source and source controller stored on
            // the effect.
            case ModuleEffect.ConditionalCategory.Condition.EffectPresentOnSource:
                {
                    if (aEffect.m_Source && aEffect.m_SourceModuleController)
                    {
                        if (DebugDetailed())
                        {
                            Logger.Info(GameLog.MODULES, "result: " + aEffect.m_SourceModuleController.AreTagsPresentInEffects(aEffect.m_Effect.m_ConditionalCategoryData.m_Tags));
                        }
                        return aEffect.m_SourceModuleController.AreTagsPresentInEffects(aEffect.m_Effect.m_ConditionalCategoryData.m_Tags);
                    }
                    else
                    {
                        if (DebugDetailed())
                        {
                            Logger.Info(GameLog.MODULES, "result: false - no source");
                        }
                        return false;
                    }
                }
            case ModuleEffect.ConditionalCategory.Condition.EffectNotPresentOnSource:
                {
                    if (aEffect.m_Source && aEffect.m_SourceModuleController)
                    {
                        if (DebugDetailed())
                        {
                            Logger.Info(GameLog.MODULES, "result: " + !aEffect.m_SourceModuleController.AreTagsPresentInEffects(aEffect.m_Effect.m_ConditionalCategoryData.m_Tags));
                        }
                        return !aEffect.m_SourceModuleController.AreTagsPresentInEffects(aEffect.m_Effect.m_ConditionalCategoryData.m_Tags);
                    }
                    else
                    {
                        if (DebugDetailed())
                        {
                            Logger.Info(GameLog.MODULES, "result: false - no source");
                        }
                        return false;
                    }
                }
            // Checks this controller's own effects, not aEffect.m_UserModuleController.
            case ModuleEffect.ConditionalCategory.Condition.EffectPresentOnUser:
                {
                    if (DebugDetailed())
                    {
                        Logger.Info(GameLog.MODULES, "result: " + AreTagsPresentInEffects(aEffect.m_Effect.m_ConditionalCategoryData.m_Tags));
                    }
                    return AreTagsPresentInEffects(aEffect.m_Effect.m_ConditionalCategoryData.m_Tags);
                }
            // Passes when the user's current weapon carries any of the tags; a user without a
            // WeaponControl fails.
            case ModuleEffect.ConditionalCategory.Condition.CurrentWeapon:
                {
                    WeaponControl wc = aEffect.m_User.GetComponent<WeaponControl>();
                    if (wc)
                    {
                        if (DebugDetailed())
                        {
                            Logger.Info(GameLog.MODULES, "result: " + wc.AreTagsPresentForCurrentWeapon(aEffect.m_Effect.m_ConditionalCategoryData.m_Tags));
                        }
                        return wc.AreTagsPresentForCurrentWeapon(aEffect.m_Effect.m_ConditionalCategoryData.m_Tags);
                    }
                    else
                    {
                        return false;
                    }
                }
            // Measures the straight-line distance between two world positions chosen by the
            // effect's affector and anchor. It passes only when that distance is strictly greater
            // than the value at m_SpecialIndex. A missing attacker or target, or an unknown enum
            // value, fails the conditional with an error log.
            case ModuleEffect.ConditionalCategory.Condition.DistanceBetweenAffectorAndAnchorGreater:
                {
                    // determine affector world position
                    Vector3 v3Affector = Vector3.zero;
                    switch (aEffect.m_Effect.m_Affector)
                    {
                        // Area uses this object's own position.
                        case ModuleEffect.Affector.Area:
                            v3Affector = gameObject.transform.position;
                            break;
                        case ModuleEffect.Affector.Attacker:
                            if (m_Attacker)
                            {
                                v3Affector = m_Attacker.transform.position;
                            }
                            else
                            {
                                Logger.Error(GameLog.MODULES, "ModuleController PassConditional: DistanceBetweenAffectorAndAnchor: Affector is attacker and is null");
                                return false;
                            }
                            break;
                        case ModuleEffect.Affector.Source:
                            v3Affector = aEffect.m_Source.transform.position;
                            break;
                        case ModuleEffect.Affector.Target:
                            if (m_Target)
                            {
                                v3Affector = m_Target.transform.position;
                            }
                            else
                            {
                                Logger.Error(GameLog.MODULES, "ModuleController PassConditional: DistanceBetweenAffectorAndAnchor: Affector is target and is null");
                                return false;
                            }
                            break;
                        case ModuleEffect.Affector.User:
                            v3Affector = aEffect.m_User.transform.position;
                            break;
                        default:
                            Logger.Error(GameLog.MODULES, "ModuleController PassConditional: DistanceBetweenAffectorAndAnchor: Affector is unknown: " + aEffect.m_Effect.m_Affector.ToString());
                            return false;
                    }
                    // determine anchor world position
                    Vector3 v3Anchor = Vector3.zero;
                    switch (aEffect.m_Effect.m_Anchor)
                    {
                        case ModuleEffect.Anchor.Source:
                            v3Anchor = aEffect.m_Source.transform.position;
                            break;
                        case ModuleEffect.Anchor.Target:
                            {
                                if (m_Target)
                                {
                                    v3Anchor = m_Target.transform.position;
                                }
                                else
                                {
                                    Logger.Error(GameLog.MODULES, "ModuleController PassConditional: DistanceBetweenAffectorAndAnchor: m_Anchor is target and is null");
                                    return false;
                                }
                            }
                            break;
                        // WorldPointAtUser reads the user's position at the time of the check, the
                        // same as User.
                        case ModuleEffect.Anchor.WorldPointAtUser:
                        case ModuleEffect.Anchor.User:
                            v3Anchor = aEffect.m_User.transform.position;
                            break;
                        // Uses the impact position stored on the effect state.
                        case ModuleEffect.Anchor.WorldPointAtImpact:
                            v3Anchor = aEffect.m_ImpactPosition;
                            break;
                        default:
                            Logger.Error(GameLog.MODULES, "ModuleController PassConditional: DistanceBetweenAffectorAndAnchor: m_Anchor is unknown: " + aEffect.m_Effect.m_Anchor.ToString());
                            return false;
                    }

                    // Example: an affector at (0,0,0) and an anchor at (3,4,0) give 5, so a value
                    // of 5 fails because the test is strictly greater, while 4.9 passes.
                    Vector3 dist = (v3Affector - v3Anchor);

                    float fDistance = dist.magnitude;
                    if (DebugDetailed())
                    {
                        Logger.Info(GameLog.MODULES, "fDistance: " + fDistance + " compare to: " + aEffect.m_Effect.m_ConditionalCategoryData.m_Value[aEffect.m_SpecialIndex]);
                    }

                    if (fDistance > aEffect.m_Effect.m_ConditionalCategoryData.m_Value[aEffect.m_SpecialIndex])
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            // Like the previous case, but the anchor is an entity spawned by the source, target or
            // user controller, found through the conditional's tags with
            // GetSpawnedEntityWithTeleportToTag. Tags are required. An unassigned id means no such
            // entity, and the conditional fails with a warning.
            case ModuleEffect.ConditionalCategory.Condition.DistanceBetweenAffectorAndSpawnedEntityGreater:
                {
                    if (aEffect.m_Effect.m_ConditionalCategoryData.m_Tags == null || aEffect.m_Effect.m_ConditionalCategoryData.m_Tags.Length == 0)
                    {
                        Logger.Error(GameLog.MODULES, "ModuleController PassConditional: DistanceBetweenAffectorAndSpawnedEntity: Tags is null or 0 length");
                        return false;
                    }

                    // determine affector world position
                    Vector3 v3Affector = Vector3.zero;
                    switch (aEffect.m_Effect.m_Affector)
                    {
                        case ModuleEffect.Affector.Area:
                            v3Affector = gameObject.transform.position;
                            break;
                        case ModuleEffect.Affector.Attacker:
                            if (m_Attacker)
                            {
                                v3Affector = m_Attacker.transform.position;
                            }
                            else
                            {
                                Logger.Error(GameLog.MODULES, "ModuleController PassConditional: DistanceBetweenAffectorAndSpawnedEntity: Affector is attacker and is null");
                                return false;
                            }
                            break;
                        case ModuleEffect.Affector.Source:
                            v3Affector = aEffect.m_Source.transform.position;
                            break;
                        case ModuleEffect.Affector.Target:
                            if (m_Target)
                            {
                                v3Affector = m_Target.transform.position;
                            }
                            else
                            {
                                Logger.Error(GameLog.MODULES, "ModuleController PassConditional: DistanceBetweenAffectorAndSpawnedEntity: Affector is target and is null");
                                return false;
                            }
                            break;
                        case ModuleEffect.Affector.User:
                            v3Affector = aEffect.m_User.transform.position;
                            break;
                        default:
                            Logger.Error(GameLog.MODULES, "ModuleController PassConditional: DistanceBetweenAffectorAndSpawnedEntity: Affector is unknown: " + aEffect.m_Effect.m_Affector.ToString());
                            return false;
                    }
                    // determine anchor world position
                    Vector3 v3Anchor = Vector3.zero;
                    // The anchor chooses whose spawned entities are searched: the source's, the
                    // target's or the user's controller.
                    switch (aEffect.m_Effect.m_Anchor)
                    {
                        case ModuleEffect.Anchor.Source:
                            {
                                // The source's controller must exist; without it the conditional
                                // fails with an error.
                                if (aEffect.m_SourceModuleController)
                                {
                                    uLink.NetworkViewID netEntityId = uLink.NetworkViewID.unassigned;
                                    netEntityId = aEffect.m_SourceModuleController.GetSpawnedEntityWithTeleportToTag(aEffect.m_Effect.m_ConditionalCategoryData.m_Tags);
                                    if (netEntityId == uLink.NetworkViewID.unassigned)
                                    {
                                        // not found - fail the conditional
                                        Logger.Warning(GameLog.MODULES, "ModuleController PassConditional: DistanceBetweenAffectorAndSpawnedEntity: Anchor is Source, no spawned entities found with tag");
                                        return false;
                                    }

                                    // The id is resolved to a network view to read the entity's
                                    // current position.
                                    uLink.NetworkView netView = uLink.NetworkView.Find(netEntityId);
                                    if (netView)
                                    {
                                        v3Anchor = netView.gameObject.transform.position;
                                    }
                                }
                                else
                                {
                                    Logger.Error(GameLog.MODULES, "ModuleController PassConditional: DistanceBetweenAffectorAndSpawnedEntity: Anchor is Source, but you have no source");
                                    return false;
                                }
                            }
                            break;
                        case ModuleEffect.Anchor.Target:
                            {
                                if (m_Target && m_TargetModuleController)
                                {
                                    uLink.NetworkViewID netEntityId = uLink.NetworkViewID.unassigned;
                                    netEntityId = m_TargetModuleController.GetSpawnedEntityWithTeleportToTag(aEffect.m_Effect.m_ConditionalCategoryData.m_Tags);
                                    if (netEntityId == uLink.NetworkViewID.unassigned)
                                    {
                                        // not found - fail the conditional
                                        Logger.Warning(GameLog.MODULES, "ModuleController PassConditional: DistanceBetweenAffectorAndSpawnedEntity: Anchor is Target, no spawned entities found with tag");
                                        return false;
                                    }

                                    uLink.NetworkView netView = uLink.NetworkView.Find(netEntityId);
                                    if (netView)
                                    {
                                        v3Anchor = netView.gameObject.transform.position;
                                    }
                                }
                                else
                                {
                                    Logger.Error(GameLog.MODULES, "ModuleController PassConditional: DistanceBetweenAffectorAndSpawnedEntity: Anchor is Target, but you have no target");
                                    return false;
                                }
                            }
                            break;
                        case ModuleEffect.Anchor.WorldPointAtUser:
                        case ModuleEffect.Anchor.User:
                            {
                                uLink.NetworkViewID netEntityId = uLink.NetworkViewID.unassigned;
                                netEntityId = aEffect.m_UserModuleController.GetSpawnedEntityWithTeleportToTag(aEffect.m_Effect.m_ConditionalCategoryData.m_Tags);
                                if (netEntityId == uLink.NetworkViewID.unassigned)
                                {
                                    // not found - fail the conditional
                                    Logger.Warning(GameLog.MODULES, "ModuleController PassConditional: DistanceBetweenAffectorAndSpawnedEntity: Anchor is User, no spawned entities found with tag");
                                    return false;
                                }

                                uLink.NetworkView netView = uLink.NetworkView.Find(netEntityId);
                                if (netView)
                                {
                                    v3Anchor = netView.gameObject.transform.position;
                                }
                            }
                            break;
                        // An impact point is not a spawned entity, so this anchor cannot be looked
                        // up and always fails.
                        case ModuleEffect.Anchor.WorldPointAtImpact:
                            Logger.Error(GameLog.MODULES, "ModuleController PassConditional: DistanceBetweenAffectorAndSpawnedEntity: Anchor is WorldPointAtImpact, that cannot work with type spawned entity."); 
                            return false;
                        default:
                            Logger.Error(GameLog.MODULES, "ModuleController PassConditional: DistanceBetweenAffectorAndSpawnedEntity: m_Anchor is unknown: " + aEffect.m_Effect.m_Anchor.ToString());
                            return false;
                    }

                    Vector3 dist = (v3Affector - v3Anchor);

                    float fDistance = dist.magnitude;
                    if (DebugDetailed())
                    {
                        Logger.Info(GameLog.MODULES, "fDistance: " + fDistance + " compare to: " + aEffect.m_Effect.m_ConditionalCategoryData.m_Value[aEffect.m_SpecialIndex]);
                    }

                    if (fDistance > aEffect.m_Effect.m_ConditionalCategoryData.m_Value[aEffect.m_SpecialIndex])
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            // Grounding is read from the source's controller, not from the user's.
            case ModuleEffect.ConditionalCategory.Condition.IsGrounded:
                {
                    if (aEffect.m_SourceModuleController.IsGrounded)
                    {
                        return true;
                    }

                    return false;
                }
            case ModuleEffect.ConditionalCategory.Condition.NotGrounded:
                {
                    if (aEffect.m_SourceModuleController.IsGrounded == false)
                    {
                        return true;
                    }

                    return false;
                }
            case ModuleEffect.ConditionalCategory.Condition.UserInRobotForm:
                {
                    if (aEffect.m_UserModuleController.InRobotForm)
                    {
                        return true;
                    }

                    return false;
                }
            // Vehicle form is treated as any state that is not robot form.
            case ModuleEffect.ConditionalCategory.Condition.UserInVehicleForm:
                {
                    if (aEffect.m_UserModuleController.InRobotForm == false)
                    {
                        return true;
                    }

                    return false;
                }
            case ModuleEffect.ConditionalCategory.Condition.SourceInRobotForm:
                {
                    if (aEffect.m_SourceModuleController.InRobotForm)
                    {
                        return true;
                    }

                    return false;
                }
            case ModuleEffect.ConditionalCategory.Condition.SourceInVehicleForm:
                {
                    if (aEffect.m_SourceModuleController.InRobotForm == false)
                    {
                        return true;
                    }

                    return false;
                }
            case ModuleEffect.ConditionalCategory.Condition.TargetInRobotForm:
                {
                    // With a target controller, the result follows that controller's form.
                    if (m_TargetModuleController)
                    {
                        if (m_TargetModuleController.InRobotForm)
                        {
                            return true;
                        }
                    }
                    else if (m_TargetModuleController == null)
                    {
                        return true; // if it is for area not having a target is okay, since raycasting does not apply. This must go unchecked.
                    }
                    return false;
                }
            // Unlike the robot case, having no target controller makes this condition fail.
            case ModuleEffect.ConditionalCategory.Condition.TargetInVehicleForm:
                {
                    if (m_TargetModuleController)
                    {
                        if (m_TargetModuleController.InRobotForm == false)
                        {
                            return true;
                        }
                    }
                    return false;
                }
        }

        // default
        if (DebugDetailed())
        {
            // Any condition type without a case above reaches this point and passes.
            Logger.Info(GameLog.MODULES, "default result: true");
        }
        return true;
    }

    // hitmarks
    public bool IsHitmarkPresentInEffects(ModuleEffectGroup.ModuleHitmark aHitmark)
    {
        // go through each link
        for (int ii = 0; ii < m_Effects.Count; ii++)
        {
            // Returns on the first effect whose group carries this hitmark, checking every entry
            // regardless of active state or source.
            if (m_Effects[ii].m_Group.m_Hitmark == aHitmark)
            {
                if (DebugDetailed())
                {
                    Logger.Info(GameLog.MODULES, "ModuleController IsHitmarkPresentInEffects: " + aHitmark.ToString() + " found");
                }
                return true;
            }
        }

        if (DebugDetailed())
        {
            Logger.Info(GameLog.MODULES, "ModuleController IsHitmarkPresentInEffects: " + aHitmark.ToString() + " not found");
        }

        return false;
    }

    /// <summary>
    /// Sums stack sizes over every effect whose group carries the hitmark. Unlike the tag count,
    /// there is no source filter and no group de-duplication, so two effects of one group both add.
    /// Example: stacks of 2 and 1 in groups with this hitmark give 3.
    /// </summary>
    public int CountHitmarksPresentInEffects(ModuleEffectGroup.ModuleHitmark aHitmark)
    {
        int nCount = 0;
        // go through each link
        for (int ii = 0; ii < m_Effects.Count; ii++)
        {
            if (m_Effects[ii].m_Group.m_Hitmark == aHitmark)
            {
                nCount += m_Effects[ii].m_CurrentStackSize;
            }
        }
        if (DebugDetailed())
        {
            Logger.Info(GameLog.MODULES, "ModuleController CountHitmarksPresentInEffects: " + aHitmark.ToString() + " nCount: " + nCount);
        }

        return nCount;
    }
}

/*
 * Drives a module controller's effect list each frame and supplies the position helpers its
 * effects use. Update visits each effect state, totals threat points, fires tick and conditional
 * processing, advances effect time, then runs the remove list and destroys an emptied area object
 * once no VFX remains. LateUpdate pushes stun and knockdown status to the combat effect when
 * effects have changed, then zeroes effects, either all at once on request or, when the owner is
 * not alive, those not bound to death triggers. FixedUpdate pins an area to its source's
 * transform. The remaining helpers count effects in module data, find ground height from terrain
 * and raycasts, and pick a center point on a target from its colliders.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Logging;

public partial class ModuleController : MonoBehaviour {
    void Update() {
        if (DebugDetailed())
            Logger.Info(GameLog.MODULES, "ModuleController Update - m_Effects count: " + m_Effects.Count);

        _Update();

        // Walks backward so that RemoveAt never shifts entries that have not been checked yet;
        // entries that compare equal to null are dropped.
        for (int i = m_AssociatedAreas.Count - 1; i >= 0; --i)
        {
            if (m_AssociatedAreas[i] == null)
                m_AssociatedAreas.RemoveAt(i);
        }

        // The threat total is rebuilt from zero every frame, so an effect that is skipped or
        // switched off stops counting immediately.
        float threatPoints = 0;

        foreach (var effectState in m_Effects) {
            if (DebugDetailed()) {
                if (uLink.NetworkView.Get(gameObject) != null) {
                    Logger.Info(GameLog.MODULES,
                        "ModuleController Update - " +
                        "effectState: " + (WelreLia.Ability_Effects)effectState.m_ModuleGuid +
                        "(0x" + effectState.m_ModuleGuid.ToString("X") + "). " +
                        "ViewID: " + uLink.NetworkView.Get(gameObject).viewID + " " +
                        "GameObject: " + gameObject + " " +
                        "Time: " + Time.time + " " +
                        "Active: " + effectState.m_Active + " " +
                        "Stack: " + effectState.m_CurrentStackSize + " " +
                        "RemainingDuration: " + effectState.m_RemainingDuration);
                }
                else {
                    Logger.Info(GameLog.MODULES,
                        "ModuleController Update - " +
                        "effectState: " + (WelreLia.Ability_Effects)effectState.m_ModuleGuid +
                        "(0x" + effectState.m_ModuleGuid.ToString("X") + "). " +
                        "GameObject: " + gameObject + " " +
                        "Time: " + Time.time + " " +
                        "Active: " + effectState.m_Active + " " +
                        "Stack: " + effectState.m_CurrentStackSize + " " +
                        "RemainingDuration: " + effectState.m_RemainingDuration);
                }
            }

            // Inactive or zero-stack states add no threat, and they get no tick, conditional or
            // time update.
            if (!effectState.m_Active || effectState.m_CurrentStackSize <= 0)
                continue;

            // turn off early if the creator dies, unless preserve on death is set
            if (m_IsArea && effectState.m_SourceModuleController != null && effectState.m_SourceModuleController.IsAlive() == false && !effectState.m_Effect.m_PreserveOnDeath) {
                // Both the flag and the stack are cleared, so the check above skips this state on
                // later frames; continue keeps its threat out of this frame's total.
                effectState.m_Active = false;
                effectState.m_CurrentStackSize = 0;
                continue;
            }

            // m_SpecialIndex picks the entry of the threat array, scaled by the stack; for example
            // an entry of 5 at stack 3 adds 15.
            threatPoints += effectState.m_Effect.m_ThreatPoints[effectState.m_SpecialIndex] * effectState.m_CurrentStackSize;

            if (UpdateTick(effectState)) {
                if (DebugMediumOrHigher()) {
                    if (uLink.NetworkView.Get(gameObject) != null) {
                        Logger.Info(GameLog.MODULES,
                            "ModuleController Update - " +
                            "UpdateTick fired for: " + (WelreLia.Ability_Effects)effectState.m_ModuleGuid +
                            "(0x" + effectState.m_ModuleGuid.ToString("X") + "). " +
                            "ViewID: " + uLink.NetworkView.Get(gameObject).viewID + " " +
                            "GameObject: " + gameObject + " " +
                            "Time: " + Time.time);
                    }
                    else {
                        Logger.Info(GameLog.MODULES,
                            "ModuleController Update - " +
                            "UpdateTick fired for: " + (WelreLia.Ability_Effects)effectState.m_ModuleGuid +
                            "(0x" + effectState.m_ModuleGuid.ToString("X") + "). " +
                            "GameObject: " + gameObject + " " +
                            "Time: " + Time.time);
                    }
                }
                // A tick only applies the effect for OnActivation triggers; every other trigger
                // type is logged and ignored on this path.
                switch(effectState.m_Effect.m_Trigger)
                {
                    case ModuleEffect.TriggerType.OnActivation:
                        if(DebugMediumOrHigher())
                            Logger.Info(GameLog.MODULES,
                                "ModuleController Update - UpdateTick - TriggerType is OnActivation calling ProcessEffect");
                        ProcessEffectForAffector(effectState);
                        break;
                    default:
                        if(DebugDetailed())
                            Logger.Info(GameLog.MODULES,
                                "ModuleController Update - UpdateTick - TriggerType is not OnActivation doing nothing.");
                        break;
                }
            }

            // This path does not check the trigger type, and it can fire in the same frame as a
            // tick, so ProcessEffectForAffector may run twice for one state.
            if (UpdateConditional(effectState)) {
                if (DebugMediumOrHigher()) {
                    if (uLink.NetworkView.Get(gameObject) != null) {
                        Logger.Info(GameLog.MODULES,
                            "ModuleController Update - " +
                            "UpdateConditional fired for: " + (WelreLia.Ability_Effects)effectState.m_ModuleGuid +
                            "(0x" + effectState.m_ModuleGuid.ToString("X") + "). " +
                            "ViewID: " + uLink.NetworkView.Get(gameObject).viewID + " " +
                            "GameObject: " + gameObject + " " +
                            "Time: " + Time.time);
                    }
                    else {
                        Logger.Info(GameLog.MODULES,
                            "ModuleController Update - " +
                            "UpdateConditional fired for: " + (WelreLia.Ability_Effects)effectState.m_ModuleGuid +
                            "(0x" + effectState.m_ModuleGuid.ToString("X") + "). " +
                            "GameObject: " + gameObject + " " +
                            "Time: " + Time.time);
                    }
                }
                ProcessEffectForAffector(effectState);
            }

            // Time advances for every state that got past the checks above, whether or not
            // anything fired.
            UpdateTime(effectState);
        }

        if (threatPoints != m_ThreatPoints)
            m_ThreatPoints = threatPoints;

        // Runs once, after the loop over m_Effects has finished.
        ProcessRemoveList();

        // Only area controllers destroy themselves, and only when the effect list is empty and no
        // VFX is left.
        if (m_IsArea && m_Effects.Count == 0 && !HasVFXRemaining()) {
            if (DebugMediumOrHigher())
                Logger.Info(GameLog.MODULES, "ModuleController Update - m_IsArea: " + m_IsArea + ". No effects remaining, destroying.");

            Destroy(gameObject);
        }
    }

    void LateUpdate()
    {
        _LateUpdate();

        // Stun and knockdown are recomputed only when m_EffectsChanged is set, and the flag is
        // cleared afterwards.
        if(m_EffectsChanged) {
            if(m_CombatEffect) {
                m_CombatEffect.SetStunned(IsTagPresentInEffects("Stun", null, true));
                m_CombatEffect.SetKnockedDown(IsTagPresentInEffects("Knockdown", null, true));
            }

            m_EffectsChanged = false;
        }

        // A remove-all request takes precedence over the death check for this frame; states are
        // zeroed but left in the list.
        if (m_RemoveAllEffects) {
            for (int i = 0; i < m_Effects.Count; ++i) {
                m_Effects[i].m_Active = false;
                m_Effects[i].m_CurrentStackSize = 0;
            }

            m_RemoveAllEffects = false;
        }
        else if (!IsAlive()) {
            RemoveAliveEffects();
        }
    }

    /// <summary>
    /// Zeroes every effect except those that survive death: OnSourceZeroHealth and OnSourceDeath
    /// when this object is their source, OnUserZeroHealth and OnUserDeath in all cases, and any
    /// effect marked m_PreserveOnDeath. For example, an OnSourceDeath effect whose m_Source is
    /// another object is zeroed unless it preserves on death.
    /// </summary>
    public void RemoveAliveEffects() {
        for (int i = 0; i < m_Effects.Count; ++i) {
            bool remove = true;
            switch (m_Effects[i].m_Effect.m_Trigger) {
                case ModuleEffect.TriggerType.OnSourceZeroHealth:
                case ModuleEffect.TriggerType.OnSourceDeath:
                    if (gameObject == m_Effects[i].m_Source)
                        remove = false;
                    break;
                case ModuleEffect.TriggerType.OnUserZeroHealth:
                case ModuleEffect.TriggerType.OnUserDeath:
                    remove = false;
                    break;
            }

            if (m_Effects[i].m_Effect.m_PreserveOnDeath)
                remove = false;

            if (remove) {
                m_Effects[i].m_Active = false;
                m_Effects[i].m_CurrentStackSize = 0;
            }
        }
    }

    void FixedUpdate () {
        _FixedUpdate();

        // Copies both position and rotation every physics step, so an area follows its source
        // until that source becomes null.
        if (m_IsArea && m_AreaSource != null) {
            gameObject.transform.position = m_AreaSource.transform.position;
            gameObject.transform.rotation = m_AreaSource.transform.rotation;
        }
    }

    /// <summary>
    /// Sums the effect counts over all groups; groups holding 2 and 3 effects give 5, and an empty
    /// group list gives 0.
    /// </summary>
    int GetNumEffectsInModule(ModuleData moduleData) {
        int numEffects = 0;
        for (int i = 0; i < moduleData.m_ModuleEffects.Count; ++i) {
            ModuleEffectGroup curEffectGroup = moduleData.m_ModuleEffects[i];
            numEffects += curEffectGroup.m_Effects.Count;
        }
        return numEffects;
    }

    /// <summary>
    /// With no active terrain the ground height is taken as 0; otherwise it is the terrain's
    /// height map sampled under the position.
    /// </summary>
    float GetTerrainHeightAt(Vector3 position) {
        Terrain thisTerrain = Terrain.activeTerrain;

        if (thisTerrain != null) {
            // SampleHeight is measured from the terrain's own origin, so the terrain's world y is
            // added; a sample of 12 on terrain at y -5 gives 7.
            return thisTerrain.SampleHeight(position) + thisTerrain.transform.position.y;
        }
        else
            return 0;
    }

    /// <summary>
    /// Moves the point up to ground level, limiting any rise to maxHeight above the starting y;
    /// every path returns true. Below the terrain, if the gap exceeds maxHeight the point rises by
    /// just maxHeight (y 2, terrain 5, maxHeight 1 gives 3). Otherwise it goes 0.1 above the
    /// terrain and a downward raycast, ignoring the caster's faction, looks for a surface to stand
    /// on.
    /// </summary>
    bool AdjustPositionHeightForTerrainAndObjects(float maxHeight, Faction casterFaction, ref Vector3 position) {
        float originalPositionY = position.y;

        float terrainHeight = GetTerrainHeightAt(position);

        if (position.y < terrainHeight) {
            if (terrainHeight - position.y > maxHeight) {
                position.y = position.y + maxHeight;
                return true;
            }
            else
            position.y = terrainHeight + 0.1f;
            
            {
                RaycastHit[] rayHitInfos;
                // The ray starts 100 units above the adjusted point and is 100 long, so it reaches
                // exactly down to that point.
                Ray ray = new Ray(position + Vector3.up * 100, Vector3.down);
                if (PhysicsExtension.RaycastReturnAllIgnoreFaction(ray, 100,
                              casterFaction, out rayHitInfos, null, -1)) {
                    for (int i = 0; i < rayHitInfos.Length; ++i) {
                        // Hit objects carrying a HealthComponent in their hierarchy are passed
                        // over; the first entry in the returned array without one decides the
                        // height.
                        HealthComponent healthComponent = rayHitInfos[i].collider.gameObject.GetComponentInChildren<HealthComponent>();
                        if (!healthComponent) {
                            Vector3 targetPosition = rayHitInfos[i].point;
                            // The limit is measured from the original y, not the terrain-adjusted
                            // one, so a hit more than maxHeight above the start clamps to original
                            // plus maxHeight.
                            if (targetPosition.y - originalPositionY > maxHeight) {
                                position.y = originalPositionY + maxHeight;
                                return true;
                            }
                            else
                                position.y = targetPosition.y;
                            break;
                        }
                    }
                }
            }
            
        }
        else {
            // With the point at or above the terrain there is no terrain step. The 10000-long ray
            // can reach surfaces far below the start, so this path can also lower the point.
            RaycastHit[] rayHitInfos;
            Ray ray = new Ray(position + Vector3.up * 100, Vector3.down);
            if (PhysicsExtension.RaycastReturnAllIgnoreFaction(ray, 10000,
                          casterFaction, out rayHitInfos, null, -1)) {
                for (int i = 0; i < rayHitInfos.Length; ++i) {
                    HealthComponent healthComponent = rayHitInfos[i].collider.gameObject.GetComponentInChildren<HealthComponent>();
                    if (!healthComponent) {
                        Vector3 targetPosition = rayHitInfos[i].point;
                        if (targetPosition.y - originalPositionY > maxHeight) {
                            position.y = originalPositionY + maxHeight;
                            return true;
                        }
                        else
                            position.y = targetPosition.y;
                        break;
                    }
                }
            }
        }
        // Also reached when no hit qualifies, leaving y at either the terrain-adjusted value or
        // the original one.
        return true;
    }

    /// <summary>
    /// Starts from the transform position and replaces it with a collider's bounds center when one
    /// applies. A cloaked player uses the character controller if a robot, otherwise the box
    /// collider, whether enabled or not. An uncloaked player tries an enabled character controller,
    /// then an enabled box collider. An NPC uses only an enabled character controller, and any
    /// other object uses its own collider.
    /// </summary>
    Vector3 GetCenterPosition(GameObject targetGameObject) {
        Vector3 position = targetGameObject.transform.position;
        if (targetGameObject.tag == "Player") {
            CharacterController cc = targetGameObject.GetComponentInChildren<CharacterController>();
            BoxCollider bc = targetGameObject.GetComponentInChildren<BoxCollider>();

            PlayerControlProxy pcp = targetGameObject.GetComponentInChildren<PlayerControlProxy>();
            // if cloaked, and we can, use the box/capsule instead of the character controller
            if (pcp && pcp.IsCloaked()) {
                if (pcp.IsRobot() && cc)
                    position = cc.collider.bounds.center;
                else if (!pcp.IsRobot() && bc)
                    position = bc.collider.bounds.center;
            }
            else if (cc && cc.enabled)
                position = cc.collider.bounds.center;
            else if (bc && bc.enabled)
                position = bc.collider.bounds.center;
        }
        else if (targetGameObject.tag == "NPC") {
            CharacterController cc = targetGameObject.GetComponentInChildren<CharacterController>();
            if (cc && cc.enabled)
                position = cc.collider.bounds.center;
        }
        else if(targetGameObject.collider) {
            position = targetGameObject.collider.bounds.center;
        }

        return position;
    }
}

/*
 * Sets an effect state's severity from how many tagged effects are present on the target, the user
 * or the source, from how fast the affector moves, or from how many players and NPCs are nearby.
 * Each Handle method has the HandleModifier shape, so it can be called through that delegate with
 * only the state. These methods write the result into a.m_Severity and return nothing. Two
 * entity-count methods clear and refill the shared m_AreaTargetList and then read its Count at
 * once, so each call overwrites what the previous one left there. The file also provides a range
 * check against spawned entities found by teleport tag, and a lookup of module guids in m_Effects.
 */
using Logging;
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ModuleController : MonoBehaviour
{
	#region Methods

    /// <summary>
    /// A class rather than a struct, so every holder of an instance shares the same effect state
    /// and counters instead of getting a copy.
    /// </summary>
    private class ModulePairing
    {
        public ModuleEffectState effectState;
        public float duration;
        public int moduleGuid;
        public int internalGroupIndex;
        public int stackSize;
        public int runningTotal;
        public int maxTotal;
    }

    /// <summary>
    /// Serializable so Unity can store it in serialized fields. Being a struct, it is copied
    /// whenever it is read out of an array or list.
    /// </summary>
    [Serializable]
    private struct AnimationEventVFX
    {
        public GameObject m_Prefab;
        public string m_AttachPoint;
        public ModuleEffectState m_EffectState;
        public string m_OnAnimationEvent;
        public bool m_PendingModuleAssets;
    }

    [Serializable]
    private struct ForDurationVFX
    {
        public VisualEffect m_VFX;
        public PlayedOn m_PlayedOn;
        public ModuleEffectState m_EffectState;
        public bool m_PendingModuleAssets;
        public bool m_Visible;
        public bool m_RadiusVFX;
        public VFX_ArcScaleControl m_ArcScaleControl;
    }

    /// <summary>
    /// Matches the Handle methods below that take only a ModuleEffectState. A method with an extra
    /// optional parameter cannot convert to this delegate, which is why one-argument wrappers
    /// exist.
    /// </summary>
    private delegate void HandleModifier(ModuleEffectState EffectState);

    [Serializable]
    private struct OneShotVFX
    {
        public VisualEffect m_VFX;
        public bool m_WorldPoint;
        public bool m_Visible;
    }

    [Serializable]
    private struct OrientVFX
    {
        public VisualEffect m_VFX;
        public ModuleEffectState m_EffectState;
        public GameObject m_OrientTo;
    }

    /// <summary>
    /// Bot and AttackerCenter share the value 0, so a comparison cannot tell them apart.
    /// </summary>
    public enum PlayedOn
    {
        Bot = 0,
        WeaponLeft = 1,
        WeaponRight = 2,
        /// <summary>
        /// An alias for Bot, not a separate fourth placement.
        /// </summary>
        AttackerCenter = Bot,
    }

    private struct SpawnedEntity
    {
        public GameObject m_Instance;
        public string m_TeleportToTag;
    }

    private struct TracerVFXData
    {
        public ModuleEffectState m_EffectState;
        public bool m_Visible;
        public float m_NextFireTime;
    }

    /// <summary>
    /// The only public struct here; it pairs a weapon VFX modification with its prefab, the owning
    /// module guid and the category data it came from.
    /// </summary>
    public struct WeaponVFXData
    {
        public string m_Name;
        public ModuleEffect.VFXCategory.WeaponVFXModification m_Data;
        public GameObject m_Prefab;
        public int m_ModuleGuid;
        public ModuleEffect.VFXCategory m_VFXCategoryData;
    }

    /// <summary>
    /// Counts the effects on the target controller that carry the effect's modifier tags and turns
    /// that count into severity using this controller's SeverityScaleBy. Without a live target,
    /// severity falls back to the configured minimum.
    /// </summary>
    private void HandleScaleByEffectsOnTarget(ModuleEffectState a)
    {
        if ( DebugBasicOrHigher() )
        {
            // Logging adds the view ID only when a uLink NetworkView is attached. The guid is cast
            // to an enum only to give the log a readable name.
            if ( uLink.NetworkView.Get(gameObject) != null )
            {
                Logger.Info(
                    GameLog.MODULES,
                    "ModuleControllerServer HandleScaleByEffectsOnTarget: " +
                    ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() +
                    "(0x" + a.m_ModuleGuid.ToString("X") +
                    "). ViewID: " + uLink.NetworkView.Get(gameObject).viewID.ToString() +
                    " GameObject: " + gameObject.ToString() +
                    " m_InternalGroupIndex: " + a.m_InternalGroupIndex.ToString() +
                    " m_InternalIndex: " + a.m_InternalIndex.ToString()
                );
            }
            else
            {
                Logger.Info(
                    GameLog.MODULES,
                    "ModuleControllerServer HandleScaleByEffectsOnTarget: " +
                    ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() + "(0x" + a.m_ModuleGuid.ToString("X") + "). GameObject: " +
                    gameObject.ToString() +
                    " m_InternalGroupIndex: " + a.m_InternalGroupIndex.ToString() +
                    " m_InternalIndex: " + a.m_InternalIndex.ToString());
            }
        }

        // Unity's bool conversion is false for destroyed objects as well as null ones. Both the
        // target and its controller must still exist before counting.
        if ( m_Target && m_TargetModuleController )
        {
            a.m_Severity = SeverityScaleBy(a, m_TargetModuleController.CountTagsPresentInEffects(a.m_Effect.m_EffectModifierCategoryData.m_Tags, a.m_Source, a.m_Effect.m_EffectModifierCategoryData.m_IgnoreStackSourceDependent, null));
            if ( DebugMediumOrHigher() )
            {
                Logger.Info(GameLog.MODULES, "m_Severity: " + a.m_Severity.ToString() + " Count: " + m_TargetModuleController.CountTagsPresentInEffects(a.m_Effect.m_EffectModifierCategoryData.m_Tags, a.m_Source, a.m_Effect.m_EffectModifierCategoryData.m_IgnoreStackSourceDependent, null)  .ToString());
            }
        }
        else
        {
            // With no target the count is never taken, so the result is m_MinSeverity rather than
            // whatever SeverityScaleBy would give for zero.
            a.m_Severity = a.m_Effect.m_EffectModifierCategoryData.m_MinSeverity;
            if ( DebugMediumOrHigher() )
            {
                Logger.Info(GameLog.MODULES, "m_Severity: " + a.m_Severity.ToString() + " No Target");
            }
        }
    }

    /// <summary>
    /// Takes both the tag count and the scaling from the user's own controller. When b is true, the
    /// user is passed as the last argument of CountTagsPresentInEffects; otherwise null is passed.
    /// That argument is the only difference between the FromSelf and plain variants.
    /// </summary>
    private void ScaleByEffectsOnUser(ModuleEffectState a, bool b = false)
    {
        if ( DebugBasicOrHigher() )
        {
            if ( uLink.NetworkView.Get(a.m_User) != null )
            {
                Logger.Info(
                    GameLog.MODULES,
                    "ModuleControllerServer HandleScaleByEffectsOnUser: " +
                    ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() +
                    "(0x" + a.m_ModuleGuid.ToString("X") +
                    "). ViewID: " + uLink.NetworkView.Get(a.m_User).viewID.ToString() +
                    " GameObject: " + a.m_User.ToString() +
                    " m_InternalGroupIndex: " + a.m_InternalGroupIndex.ToString() +
                    " m_InternalIndex: " + a.m_InternalIndex.ToString()
                );
            }
            else
            {
                Logger.Info(
                    GameLog.MODULES,
                    "ModuleControllerServer HandleScaleByEffectsOnUser: " +
                    ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() + "(0x" + a.m_ModuleGuid.ToString("X") + "). GameObject: " +
                    a.m_User.ToString() +
                    " m_InternalGroupIndex: " + a.m_InternalGroupIndex.ToString() +
                    " m_InternalIndex: " + a.m_InternalIndex.ToString());
            }
        }

        // This is set before the user check, but it is only used when the user and its controller
        // exist.
        GameObject includeSourceIfEquals = null;
        if ( b )
        {
            includeSourceIfEquals = a.m_User;
        }

        // Unlike the target and source variants, both the count and the scaling curve come from
        // the user's controller.
        if ( a.m_User && a.m_UserModuleController )
        {
            a.m_Severity = a.m_UserModuleController.SeverityScaleBy(a, a.m_UserModuleController.CountTagsPresentInEffects(a.m_Effect.m_EffectModifierCategoryData.m_Tags, a.m_Source, a.m_Effect.m_EffectModifierCategoryData.m_IgnoreStackSourceDependent, includeSourceIfEquals));
            if ( DebugMediumOrHigher() )
            {
                Logger.Info(GameLog.MODULES, "m_Severity: " + a.m_Severity.ToString() + " Count: " + a.m_UserModuleController.CountTagsPresentInEffects(a.m_Effect.m_EffectModifierCategoryData.m_Tags, a.m_Source, a.m_Effect.m_EffectModifierCategoryData.m_IgnoreStackSourceDependent, includeSourceIfEquals) .ToString());
            }
        }
        else
        {
            a.m_Severity = a.m_Effect.m_EffectModifierCategoryData.m_MinSeverity;
            if ( DebugMediumOrHigher() )
            {
                Logger.Info(GameLog.MODULES, "m_Severity: " + a.m_Severity.ToString() + " No User");
            }
        }
    }

    /// <summary>
    /// Wrapper so the b=false path fits HandleModifier.
    /// </summary>
    private void HandleScaleByEffectsOnUser(ModuleEffectState a)
    {
        ScaleByEffectsOnUser(a);
    }

    /// <summary>
    /// Wrapper so the b=true path fits HandleModifier.
    /// </summary>
    private void HandleScaleByEffectsOnUserFromSelf(ModuleEffectState a)
    {
        ScaleByEffectsOnUser(a, true);
    }

    /// <summary>
    /// Counts tagged effects on the source's controller but scales the count with this controller's
    /// SeverityScaleBy. Without a live source and controller, severity drops to m_MinSeverity.
    /// </summary>
    private void ScaleByEffectsOnSource(ModuleEffectState a, bool b = false)
    {
        if ( DebugBasicOrHigher() )
        {
            if ( uLink.NetworkView.Get(gameObject) != null )
            {
                Logger.Info(
                    GameLog.MODULES,
                    "ModuleControllerServer HandleScaleByEffectsOnSource: " +
                    ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() +
                    "(0x" + a.m_ModuleGuid.ToString("X") +
                    "). ViewID: " + uLink.NetworkView.Get(gameObject).viewID.ToString() +
                    " GameObject: " + gameObject.ToString() +
                    " m_InternalGroupIndex: " + a.m_InternalGroupIndex.ToString() +
                    " m_InternalIndex: " + a.m_InternalIndex.ToString()
                );
            }
            else
            {
                Logger.Info(
                    GameLog.MODULES,
                    "ModuleControllerServer HandleScaleByEffectsOnSource: " +
                    ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() + "(0x" + a.m_ModuleGuid.ToString("X") + "). GameObject: " +
                    gameObject.ToString() +
                    " m_InternalGroupIndex: " + a.m_InternalGroupIndex.ToString() +
                    " m_InternalIndex: " + a.m_InternalIndex.ToString());
            }
        }

        if ( a.m_Source && a.m_SourceModuleController )
        {
            // null unless called from the FromSelf variant, which passes the source itself as the
            // last argument.
            GameObject includeSourceIfEquals = null;
            if ( b )
            {
                includeSourceIfEquals = a.m_Source;
            }
            // The same a.m_Source is passed both as the source filter and, in the FromSelf case,
            // as includeSourceIfEquals.
            a.m_Severity = SeverityScaleBy(a, a.m_SourceModuleController.CountTagsPresentInEffects(a.m_Effect.m_EffectModifierCategoryData.m_Tags, a.m_Source, a.m_Effect.m_EffectModifierCategoryData.m_IgnoreStackSourceDependent, includeSourceIfEquals));
            if ( DebugMediumOrHigher() )
            {
                Logger.Info(GameLog.MODULES, "m_Severity: " + a.m_Severity.ToString() + " Count: " + a.m_SourceModuleController.CountTagsPresentInEffects(a.m_Effect.m_EffectModifierCategoryData.m_Tags, a.m_Source, a.m_Effect.m_EffectModifierCategoryData.m_IgnoreStackSourceDependent, includeSourceIfEquals) .ToString());
            }
        }
        else
        {
            a.m_Severity = a.m_Effect.m_EffectModifierCategoryData.m_MinSeverity;
            if ( DebugMediumOrHigher() )
            {
                Logger.Info(GameLog.MODULES, "m_Severity: " + a.m_Severity.ToString() + " No Source");
            }
        }
    }

    private void HandleScaleByEffectsOnSource(ModuleEffectState a)
    {
        ScaleByEffectsOnSource(a);
    }
    private void HandleScaleByEffectsOnSourceFromSelf(ModuleEffectState a)
    {
        ScaleByEffectsOnSource(a, true);
    }

    /// <summary>
    /// Returns CurrentSpeed from whichever controller the effect's Affector names. Attacker and
    /// Target come from this component's fields; Source and User come from the effect state. It
    /// returns 0 for Area, for unknown affectors and whenever the chosen object or controller is
    /// missing.
    /// </summary>
    private float GetAffectorSpeed(ModuleEffectState a)
    {
        float fSpeed = 0.0f;

        switch ( a.m_Effect.m_Affector )
        {
        case ModuleEffect.Affector.Area:
            // Area has no single object to measure, so it is logged as an error and the speed
            // stays 0.
            Logger.Error(GameLog.MODULES, "ModuleControllerServer GetAffectorSpeed called with Affector Area - this is invalid.");
            break;
        case ModuleEffect.Affector.Attacker:
            if ( m_Attacker && m_AttackerModuleController )
            {
                fSpeed = m_AttackerModuleController.CurrentSpeed;
            }
            break;
        case ModuleEffect.Affector.Target:
            if ( m_Target && m_TargetModuleController )
            {
                fSpeed = m_TargetModuleController.CurrentSpeed;
            }
            break;
        case ModuleEffect.Affector.Source:
            if ( a.m_Source && a.m_SourceModuleController )
            {
                fSpeed = a.m_SourceModuleController.CurrentSpeed;
            }
            break;
        case ModuleEffect.Affector.User:
            if ( a.m_User && a.m_UserModuleController )
            {
                fSpeed = a.m_UserModuleController.CurrentSpeed;
            }
            break;
        default:
            Logger.Error(GameLog.MODULES, "ModuleControllerServer GetAffectorSpeed called with Affector: " + a.m_Effect.m_Affector.ToString() + "  - this is invalid.");
            break;
        }

        return fSpeed;
    }

    /// <summary>
    /// A two-level switch: it starts at m_MinSeverity and raises severity to m_MaxSeverity when the
    /// affector speed is not exactly zero.
    /// </summary>
    private void HandleScaleIfMoving(ModuleEffectState a)
    {
        if ( DebugBasicOrHigher() )
        {
            if ( uLink.NetworkView.Get(gameObject) != null )
            {
                Logger.Info(
                    GameLog.MODULES,
                    "ModuleControllerServer HandleScaleIfMoving: " +
                    ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() +
                    "(0x" + a.m_ModuleGuid.ToString("X") +
                    "). ViewID: " + uLink.NetworkView.Get(gameObject).viewID.ToString() +
                    " GameObject: " + gameObject.ToString() +
                    " m_InternalGroupIndex: " + a.m_InternalGroupIndex.ToString() +
                    " m_InternalIndex: " + a.m_InternalIndex.ToString()
                );
            }
            else
            {
                Logger.Info(
                    GameLog.MODULES,
                    "ModuleControllerServer HandleScaleIfMoving: " +
                    ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() + "(0x" + a.m_ModuleGuid.ToString("X") + "). GameObject: " +
                    gameObject.ToString() +
                    " m_InternalGroupIndex: " + a.m_InternalGroupIndex.ToString() +
                    " m_InternalIndex: " + a.m_InternalIndex.ToString());
            }
        }

        a.m_Severity = a.m_Effect.m_EffectModifierCategoryData.m_MinSeverity;
        // This is an exact float comparison, so a speed of 0.0001 counts as moving. A missing
        // affector reads as 0, so the result stays at minimum.
        if ( GetAffectorSpeed(a) != 0.0f )
        {
            a.m_Severity = a.m_Effect.m_EffectModifierCategoryData.m_MaxSeverity;
        }
    }

    /// <summary>
    /// The inverse of HandleScaleIfMoving: severity is m_MaxSeverity only when the speed is exactly
    /// 0, otherwise m_MinSeverity. A missing affector also reads as speed 0 and therefore gives
    /// maximum severity.
    /// </summary>
    private void HandleScaleIfStationary(ModuleEffectState a)
    {
        if ( DebugBasicOrHigher() )
        {
            if ( uLink.NetworkView.Get(gameObject) != null )
            {
                Logger.Info(
                    GameLog.MODULES,
                    "ModuleControllerServer HandleScaleIfMoving: " +
                    ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() +
                    "(0x" + a.m_ModuleGuid.ToString("X") +
                    "). ViewID: " + uLink.NetworkView.Get(gameObject).viewID.ToString() +
                    " GameObject: " + gameObject.ToString() +
                    " m_InternalGroupIndex: " + a.m_InternalGroupIndex.ToString() +
                    " m_InternalIndex: " + a.m_InternalIndex.ToString()
                );
            }
            else
            {
                Logger.Info(
                    GameLog.MODULES,
                    "ModuleControllerServer HandleScaleIfMoving: " +
                    ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() + "(0x" + a.m_ModuleGuid.ToString("X") + "). GameObject: " +
                    gameObject.ToString() +
                    " m_InternalGroupIndex: " + a.m_InternalGroupIndex.ToString() +
                    " m_InternalIndex: " + a.m_InternalIndex.ToString());
            }
        }

        a.m_Severity = a.m_Effect.m_EffectModifierCategoryData.m_MinSeverity;
        float fSpeed = GetAffectorSpeed(a);
        if ( fSpeed == 0.0f )
        {
            a.m_Severity = a.m_Effect.m_EffectModifierCategoryData.m_MaxSeverity;
        }
        if ( DebugMediumOrHigher() )
        {
            Logger.Info(GameLog.MODULES, "m_Severity: " + a.m_Severity.ToString() + " fSpeed: " + fSpeed.ToString());
        }
    }

    /// <summary>
    /// Passes the raw affector speed to SeverityScaleBy, so the curve's input is a speed rather
    /// than a count.
    /// </summary>
    private void HandleScaleBySpeed(ModuleEffectState a)
    {
        if ( DebugBasicOrHigher() )
        {
            if ( uLink.NetworkView.Get(gameObject) != null )
            {
                Logger.Info(
                    GameLog.MODULES,
                    "ModuleControllerServer HandleScaleBySpeed: " +
                    ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() +
                    "(0x" + a.m_ModuleGuid.ToString("X") +
                    "). ViewID: " + uLink.NetworkView.Get(gameObject).viewID.ToString() +
                    " GameObject: " + gameObject.ToString() +
                    " m_InternalGroupIndex: " + a.m_InternalGroupIndex.ToString() +
                    " m_InternalIndex: " + a.m_InternalIndex.ToString()
                );
            }
            else
            {
                Logger.Info(
                    GameLog.MODULES,
                    "ModuleControllerServer HandleScaleBySpeed: " +
                    ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() + "(0x" + a.m_ModuleGuid.ToString("X") + "). GameObject: " +
                    gameObject.ToString() +
                    " m_InternalGroupIndex: " + a.m_InternalGroupIndex.ToString() +
                    " m_InternalIndex: " + a.m_InternalIndex.ToString());
            }
        }
        float fSpeed = GetAffectorSpeed(a);
        a.m_Severity = SeverityScaleBy(a, fSpeed);
        if ( DebugMediumOrHigher() )
        {
            Logger.Info(GameLog.MODULES, "m_Severity: " + a.m_Severity.ToString() + " fSpeed: " + fSpeed.ToString());
        }
    }

    /// <summary>
    /// Rebuilds m_AreaTargetList for the effect's entity type and radius, then scales severity by
    /// how many entries remain.
    /// </summary>
    private void HandleScaleByEntities(ModuleEffectState a)
    {
        if ( DebugBasicOrHigher() )
        {
            if ( uLink.NetworkView.Get(gameObject) != null )
            {
                Logger.Info(
                    GameLog.MODULES,
                    "ModuleControllerServer HandleScaleByEntities: " +
                    ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() +
                    "(0x" + a.m_ModuleGuid.ToString("X") +
                    "). ViewID: " + uLink.NetworkView.Get(gameObject).viewID.ToString() +
                    " GameObject: " + gameObject.ToString() +
                    " m_InternalGroupIndex: " + a.m_InternalGroupIndex.ToString() +
                    " m_InternalIndex: " + a.m_InternalIndex.ToString()
                );
            }
            else
            {
                Logger.Info(
                    GameLog.MODULES,
                    "ModuleControllerServer HandleScaleByEntities: " +
                    ((WelreLia.Ability_Effects)a.m_ModuleGuid).ToString() + "(0x" + a.m_ModuleGuid.ToString("X") + "). GameObject: " +
                    gameObject.ToString() +
                    " m_InternalGroupIndex: " + a.m_InternalGroupIndex.ToString() +
                    " m_InternalIndex: " + a.m_InternalIndex.ToString());
            }
            Logger.Info(GameLog.MODULES, "m_EntityType: " + a.m_Effect.m_EffectModifierCategoryData.m_EntityType.ToString() + " m_EntityRadius: " + a.m_Effect.m_EffectModifierCategoryData.m_EntityRadius.ToString());
        }
        // This must run first. m_AreaTargetList is shared, so reading Count before refilling it
        // would give the result of an earlier search.
        CalculateScaleByEntitiesList(a);

        int nCount = m_AreaTargetList.Count;
        a.m_Severity = SeverityScaleBy(a, nCount);
        if ( DebugMediumOrHigher() )
        {
            Logger.Info(GameLog.MODULES, "m_Severity: " + a.m_Severity.ToString() + " nCount: " + nCount.ToString());
        }
    }

    /// <summary>
    /// Creates the list on first use and clears it so results never carry over. It then runs the
    /// Player and/or NPC searches for the entity type and finally takes the effect's user out of
    /// the results.
    /// </summary>
    void CalculateScaleByEntitiesList(ModuleEffectState a)
    {
        if ( m_AreaTargetList == null )
        {
            m_AreaTargetList = new List<GameObject>();
        }
        m_AreaTargetList.Clear();

        // All and Enemies both search both tags and differ only in order. Allies searches players
        // only, and NPCs searches NPCs only. Any other value leaves the list empty, so the count
        // is 0.
        switch ( a.m_Effect.m_EffectModifierCategoryData.m_EntityType )
        {
        case ModuleEffect.EntityType.All:
            ProcessListForTargets("Player", a, true);
            ProcessListForTargets("NPC", a, true);
            break;
        case ModuleEffect.EntityType.Enemies:
            ProcessListForTargets("NPC", a, true);
            ProcessListForTargets("Player", a, true);
            break;
        case ModuleEffect.EntityType.Allies:
            ProcessListForTargets("Player", a, true);
            break;
        case ModuleEffect.EntityType.NPCs:
            ProcessListForTargets("NPC", a, true);
            break;
        default:
            Logger.Error(GameLog.MODULES, "ModuleControllerServer CalculateScaleByEntitiesList invalid entity type: " + a.m_Effect.m_EffectModifierCategoryData.m_EntityType.ToString());
            break;
        }
        if ( DebugDetailed() )
        {
            if ( uLink.NetworkView.Get(gameObject) != null )
            {
                Logger.Info(GameLog.MODULES, "ModuleControllerServer CalculateScaleByEntitiesList: " + m_AreaTargetList.Count.ToString() + " ViewID: " + uLink.NetworkView.Get(gameObject).viewID.ToString() + " GameObject: " + gameObject.ToString());
            }
            else
            {
                Logger.Info(GameLog.MODULES, "ModuleControllerServer CalculateScaleByEntitiesList: " + m_AreaTargetList.Count.ToString() + " GameObject: " + gameObject.ToString());
            }
        }
        // The radius search includes the user of the weapon which we don't want...
        if ( m_AreaTargetList.Contains(a.m_User) )
        {
            // List.Remove takes out only the first match. Removing the user means the user never
            // counts toward its own severity.
            m_AreaTargetList.Remove(a.m_User);
        }
    }

    /// <summary>
    /// Clears m_AreaTargetList and works out a center point for this object. It then runs the
    /// equipment's conditional area search for players, and for NPCs unless selection is Allies. It
    /// returns the count with this object removed.
    /// </summary>
    public int CountEntitiesInAreaForEquipment(EquipmentData a)
    {
        if ( m_AreaTargetList == null )
        {
            m_AreaTargetList = new List<GameObject>();
        }

        m_AreaTargetList.Clear();

        // The center starts at the transform position and is then moved toward the body's middle.
        // For example, a player at (0,0,0) with an enabled CharacterController whose center is
        // (0,1,0) searches from (0,1,0).
        Vector3 vEntityCenter = gameObject.transform.position;
        if ( gameObject.tag == "Player" )
        {
            var comp = gameObject.GetComponent<CharacterController>();
            if ( comp && comp.enabled )
            {
                vEntityCenter += comp.center;
            }
            else
            {
                // A player without an enabled CharacterController falls back to an enabled
                // BoxCollider's center. If it has neither, the player stays at its transform
                // position.
                var comp2 = gameObject.GetComponent<BoxCollider>();
                if ( comp2 && comp2.enabled )
                {
                    vEntityCenter += comp2.center;
                }
            }
        }
        else if ( gameObject.tag == "NPC" )
        {
            var comp = gameObject.GetComponent<CharacterController>();
            if ( comp && comp.enabled )
            {
                vEntityCenter += comp.center;
            }
        }
        else if ( gameObject.collider != null )
        {
            // Any other tag with a collider uses the bounds center, which replaces the position
            // rather than offsetting it.
            vEntityCenter = gameObject.collider.bounds.center;
        }
        else
        {
            // With no collider at all, the center is raised one unit so the search does not start
            // at the object's feet.
            vEntityCenter += Vector3.up * 1.0f;
        }

        // Faction, radius, range, cone angle and ignored tags all come from the equipment's
        // conditional data. The tenth argument is this object, which is also the one removed
        // afterward.
        ProcessListForTargets("Player", a.m_ConditionalData.m_TargetSelection, a.m_ConditionalData.m_AreaType, FactionProvider.GetFaction(gameObject, true), a.m_ConditionalData.m_Radius, a.m_ConditionalData.m_Range, a.m_ConditionalData.m_ConeAngle, false, vEntityCenter, gameObject, a.m_ConditionalData.m_IgnoreResultsWithTags);
        // An Allies selection never looks at NPCs, so only players are counted for it.
        if ( a.m_ConditionalData.m_TargetSelection != ModuleEffect.AreaCategory.TargetSelection.Allies )
        {
            ProcessListForTargets("NPC", a.m_ConditionalData.m_TargetSelection, a.m_ConditionalData.m_AreaType, FactionProvider.GetFaction(gameObject, true), a.m_ConditionalData.m_Radius, a.m_ConditionalData.m_Range, a.m_ConditionalData.m_ConeAngle, false, vEntityCenter, gameObject, a.m_ConditionalData.m_IgnoreResultsWithTags);
        }

        // The radius search includes the user of the weapon which we don't want...
        if ( m_AreaTargetList.Contains(gameObject) )
        {
            m_AreaTargetList.Remove(gameObject);
        }

        return m_AreaTargetList.Count;
    }

    /// <summary>
    /// Returns true as soon as any non-blank tag in a resolves to a spawned entity closer than b.
    /// The distance is measured from this transform's position. Null or blank tags, unassigned view
    /// IDs and views that can't be found are skipped. If a is null or nothing is in range, the
    /// result is false.
    /// </summary>
    public bool WithinRangeOfSpawnedEntityWithTag(string[] a, float b)
    {
        if ( a != null )
        {
            for ( int i = 0; i < a.Length; i++ )
            {
                // Trim catches tags made only of whitespace, which IsNullOrEmpty alone lets
                // through.
                if ( !string.IsNullOrEmpty(a[i]) && a[i].Trim().Length > 0 )
                {
                    uLink.NetworkViewID spawnedEntityID = GetSpawnedEntityWithTeleportToTag(a[i]);
                    if ( spawnedEntityID != uLink.NetworkViewID.unassigned )
                    {
                        uLink.NetworkView spawnedEntityView = uLink.NetworkView.Find(spawnedEntityID);
                        if ( spawnedEntityView != null )
                        {
                            float distance = (spawnedEntityView.gameObject.transform.position - this.transform.position).magnitude;
                            // The comparison is strict: an entity exactly 5 away with b set to 5
                            // is not in range.
                            if ( distance < b )
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// A linear scan of m_Effects by module guid that stops at the first match. It returns false
    /// when the list is empty.
    /// </summary>
    public bool IsModulePresent(int a)
    {
        for ( int i = 0; i < m_Effects.Count; i++ )
        {
            if ( m_Effects[i].m_ModuleGuid == a )
            {
                return true;
            }
        }
        return false;
    }
	#endregion
}

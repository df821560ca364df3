/*
 * Describes one module effect as a Unity-serializable data record: the TriggerType that fires it,
 * the Affector it acts on and the Anchor it is placed at, which EffectName it is, how repeat
 * applications stack, and one nested data block per effect family such as output, movement,
 * spawning, VFX, area, redirection and proximity. The types here hold only data and constructors.
 * ModuleEffect's constructor allocates all fifteen nested blocks and seeds three
 * ModuleSpecialsValues with Init, so a fresh effect has no null category. Unity saves enum fields
 * as integers, so the member order of each enum here is part of every saved asset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WelreLia;

/// <summary>
/// Marked serializable with public fields so Unity stores each effect inline in the object that
/// holds it. When loading, Unity runs the parameterless constructor first and then overwrites its
/// defaults with the saved values, so the defaults below only matter for new data or fields absent
/// from saved data.
/// </summary>
[System.Serializable]
public class ModuleEffect
{
    /// <summary>
    /// Members are stored by position: OnActivation is 0, OnTargetHit 1 and the last,
    /// OnUserHitIncludeSelf, is 54. Inserting or reordering a member shifts the trigger of every
    /// saved effect that uses a later one. Both m_Trigger and FireTriggerCategory.m_TriggerToFire
    /// use this enum.
    /// </summary>
    public enum TriggerType
    {
        OnActivation,
        OnTargetHit,
        OnUserHit,
        OnImpact,
        OnTargetCriticalHit,
        OnUserCriticalHit,
        OnTargetHeal,
        OnUserHeal,
        OnTargetHealthDamage,
        OnTargetShieldDamage,
        OnTargetZeroHealth,
        OnTargetZeroShield,
        OnUserZeroHealth,
        OnUserZeroShield,
        OnKillingBlow,
        OnTargetDeath,
        OnEffectRemoval,
        OnUserDeath,
        OnUserTransform,
        OnUserAttack,
        OnUserOverheatStart,
        OnUserOverheatEnd,
        OnSourceHit,
        OnSourceCriticalHit,
        OnSourceHealthDamage,
        OnSourceHeal,
        OnSourceShieldDamage,
        OnSourceZeroHealth,
        OnSourceDeath,
        OnSourceZeroShield,
        OnSourceTargetHit,
        OnEnterProximity,
        OnExitProximity,
        OnUserHealAlways,
        OnTargetHealAlways,
        OnSourceHealAlways,
        OnOtherHeal,
        OnOtherHealAlways,
        OnUserNitro,
        OnUserHealAlwaysIncludeSelf,
        OnUserLand,
        OnUserDamage,
        OnUserHealIncludeSelf,
        OnUserAppliedHealthAdjustments,
        OnSourceAppliedHealthAdjustments,
        OnOtherHit,
        OnUserHitNoRedirects,
        OnTargetCriticalHeal,
        OnUserCriticalHeal,
        OnSourceCriticalHeal,
        OnSourceRedirect,
        OnUserRedirect,
        OnTargetHealAlways_PrimaryOnly,
        OnOtherHealAlways_PrimaryOnly,
        OnUserHitIncludeSelf,
    }

    /// <summary>
    /// This enum is positional like TriggerType: Output_Damage is 11, NullEffect 50 and the last
    /// member 60. Members sharing a prefix are not all adjacent. For example,
    /// SystemManipulation_DisableEnergonShield follows FireTrigger, so a range of indices cannot
    /// stand in for a prefix. EffectManipulationCategory.m_Type reuses this enum.
    /// </summary>
    public enum EffectName
    {
        EffectManipulation_RemoveEffect,
        EffectManipulation_EffectImmunity,
        EffectManipulation_EffectDurationChange,
        EntitySpawn_SpawnEntity,
        EntitySpawn_Projectile,
        Movement_SpeedModifier,
        Movement_PreventJumping,
        Movement_PreventTurning,
        Movement_Knockback,
        Movement_Teleport,
        Movement_Pull,
        Output_Damage,
        Output_Heal,
        Output_ReduceDamageReceived,
        Output_ReduceDamageDone,
        Output_ReduceHealingReceived,
        Output_ReduceHealingDone,
        Output_IncreaseDamageReceived,
        Output_IncreaseDamageDone,
        Output_IncreaseHealingReceived,
        Output_IncreaseHealingDone,
        Output_BypassShields,
        Output_HealthLoss,
        Output_DamageHealth,
        Output_ShieldHeal,
        Output_ShieldLoss,
        Output_CapDamageReceived,
        Output_ModifiedCritDamageMultiplier,
        Output_GainICR,
        Output_RemoveICR,
        Output_PreventXIncomingDamage,
        SystemManipulation_PreventAttacks,
        SystemManipulation_PreventWeaponChange,
        SystemManipulation_PreventTransformation,
        SystemManipulation_DisableEquipment,
        SystemManipulation_IncomingMissChance,
        SystemManipulation_MissChance,
        SystemManipulation_ModifyEquipmentCooldown,
        SystemManipulation_Cloak,
        SystemManipulation_ChargeRate,
        SystemManipulation_DisablePassives,
        SystemManipulation_ModifiedMaxRange,
        SystemManipulation_ModifySparkAndCharge,
        SystemManipulation_IgnoreClearTriggers,
        SystemManipulation_DisableShieldRegeneration,
        SystemManipulation_BypassPreventions,
        SystemManipulation_HighlightEntities,
        SystemManipulation_Highlight,
        ChainEffects_Activate,
        ChainEffects_Deactivate,
        NullEffect,
        Module_Add,
        Redirect_Damage,
        Redirect_Heal,
        Duplicate_Damage,
        Duplicate_Heal,
        FireTrigger,
        SystemManipulation_DisableEnergonShield,
        SystemManipulation_DisableOutOfCombatRegen,
        SystemManipulation_DisableRecall,
        SystemManipilation_DisableCloakInvisibility
    }

    /// <summary>
    /// Chosen per effect by m_StackType, which starts at Stack (2) rather than the zero member
    /// Refresh. m_StackAmount and m_MaxStackSize sit alongside it.
    /// </summary>
    public enum StackType
    {
        Refresh,
        Ignore,
        Stack,
        Independent,
    }

    /// <summary>
    /// Used as the type of m_Affector and also of VFXCategory.m_Anchor. Compared with Anchor it
    /// adds Area and Attacker and lacks the two world-point members. User, Target and Source appear
    /// in both, but Source is 3 here and 4 in Anchor, so the two cannot be cast into each other by
    /// value.
    /// </summary>
    public enum Affector
    {
        User,
        Target,
        Area,
        Source,
        Attacker,
    }

    /// <summary>
    /// In this class only the effect-level m_Anchor uses this enum, and it defaults to Target. It
    /// is the only place the two world-point positions can be chosen.
    /// </summary>
    public enum Anchor
    {
        User,
        Target,
        WorldPointAtUser,
        WorldPointAtImpact,
        Source
    }

    /// <summary>
    /// m_UserPerTickAnimation has no initializer, so effects start at None.
    /// </summary>
    public enum UserPerTickAnimation
    {
        None,
        EquipmentExtra1
    }

    /// <summary>
    /// Zero is All. OutputCategory, SystemManipulationCategory, VFXCategory.WeaponData and
    /// TriggerData each hold a field of this type, so each starts at All unless set.
    /// </summary>
    public enum WeaponType
    {
        All,
        Melee,
        Ranged,
        Indirect,
        Current,
        Tagged,
        Invalid,
    }

    /// <summary>
    /// Like WeaponType, AttackType, EntityType, DamageType, HealthType, EquipmentType and FormType
    /// put All at 0, so an unset field of any of them reads as All.
    /// </summary>
    public enum AttackType
    {
        All,
        Primary,
        Special,
    }

    public enum EntityType
    {
        All,
        Allies,
        Enemies,
        NPCs,
    }

    public enum DamageType
    {
        All,
        Physical,
        Plasma,
        Electrical,
        Healing,
    }

    public enum HealthType
    {
        All,
        Health,
        Shields,
    }

    public enum EquipmentType
    {
        All,
        Tagged,
    }
    public enum FormType
    {
        All,
        Robot,
        Vehicle
    }
    /// <summary>
    /// One scaling rule, switched by m_Active, that picks a Modifier and carries min and max bounds
    /// for both a value and a severity. It also holds tags, a radius and an entity filter.
    /// </summary>
    [System.Serializable]
    public class EffectModifierCategory
    {
        /// <summary>
        /// Stored by index; for example, ScaleByDamageDone is 2 and ScaleByDamageDoneMatchingUid is
        /// 12.
        /// </summary>
        public enum Modifier
        {
            ScaleIfMoving,
            ScaleIfStationary,
            ScaleByDamageDone,
            ScaleByDamageReceived,
            ScaleByEffectsOnTarget,
            ScaleByEffectsOnUser,
            ScaleByEntities,
            ScaleByDistance,
            ScaleByHealingDone,
            ScaleByEffectsOnSource,
            ScaleByDamageReceivedBySource,
            ScaleByDamageDoneBySource,
            ScaleByDamageDoneMatchingUid,
            ScaleByDamageReceivedMatchingUid,
            ScaleByHealingDoneMatchingUid,
            ScaleByDamageReceivedBySourceMatchingUid,
            ScaleByDamageDoneBySourceMatchingUid,
            ScaleBySpeed,
            ScaleByEffectsOnUserFromSelf,
            ScaleByEffectsOnSourceFromSelf,
        }

        public bool m_Active;
        public Modifier m_Type;
        public string[] m_Tags;
        public float m_MinValue;
        public float m_MinSeverity;
        public float m_MaxValue;
        public float m_MaxSeverity;
        public float m_EntityRadius;
        public EntityType m_EntityType;
        public bool m_DisableRaycast;

        /// <summary>
        /// These initializers apply to instances made in code, including the one ModuleEffect's
        /// constructor builds, and saved values replace them. m_IgnoreStackSourceDependent starts
        /// true, while the effect-level m_StackSourceDependent starts false.
        /// </summary>
        public float m_RepeatCheckTick = 0.25f;
        public bool m_IgnoreStackSourceDependent = true;
    }

    [System.Serializable]
    public class ConditionalCategory
    {
        public enum Condition
        {
            /// <summary>
            /// None is pinned to -1 so RemainingHealth becomes 0. Because enum fields start at 0, a
            /// new ConditionalCategory has m_Type equal to RemainingHealth, not None, while
            /// m_Active starts false.
            /// </summary>
            None = -1,
            RemainingHealth,
            EffectPresent,
            EffectNotPresent,
            WhileHoldToDrain,
            ApplicationAngle,
            EffectPresentOnTarget,
            EffectPresentOnSource,
            CurrentWeapon,
            DistanceBetweenAffectorAndAnchorGreater,
            DistanceBetweenAffectorAndSpawnedEntityGreater,
            EffectPresentOnUser,
            EffectNotPresentOnTarget,
            WhileNotHoldToDrain,
            IsGrounded,
            NotGrounded,
            UserInRobotForm,
            UserInVehicleForm,
            SourceInRobotForm,
            SourceInVehicleForm,
            TargetInRobotForm,
            TargetInVehicleForm,
            EffectNotPresentOnSource
        }
        public bool m_Active;
        public Condition m_Type;
        public string[] m_Tags;
        public ModuleSpecialsValues m_Value;

        /// <summary>
        /// Same 0.25 default as EffectModifierCategory.m_RepeatCheckTick.
        /// </summary>
        public float m_RepeatCheckTick = 0.25f;
    }

    /// <summary>
    /// Holds selectors for damage, health, form, weapon and attack type plus a tag, a set of
    /// boolean switches, and six ModuleSpecialsValues amounts. Each amount is created by an
    /// initializer, so a new OutputCategory carries all six.
    /// </summary>
    [System.Serializable]
    public class OutputCategory
    {
        public DamageType m_DamageType;
        public HealthType m_HealthType;
        public FormType m_FormType;
        public WeaponType m_WeaponType;
        public AttackType m_AttackType;
        public string m_Tag;
        public bool m_StatReduction;
        public bool m_NoKill;
        public bool m_BypassShields;
        public bool m_IngoreFaction;
        public bool m_IgnoreDamageBoostingEffects;
        public bool m_IgnoreDamageReducingEffects;
        public bool m_IgnoreAbsorbAndCapEffects;
        public bool m_IgnoreWeaponType;
        public bool m_IgnoreWeaponTag;
        public bool m_DoHitCheck;
        public bool m_ApplyCriticalMultiplier;
        public bool m_IgnoreDDI;
        public bool m_IgnoreCombat;
 
        public ModuleSpecialsValues m_HealthAmount = new ModuleSpecialsValues();
        public ModuleSpecialsValues m_ShieldAmount = new ModuleSpecialsValues();
        public ModuleSpecialsValues m_HealthPercentage = new ModuleSpecialsValues();
        public ModuleSpecialsValues m_ShieldPercentage = new ModuleSpecialsValues();
        public ModuleSpecialsValues m_CritMultiplier = new ModuleSpecialsValues();
        public ModuleSpecialsValues m_ICRAmount = new ModuleSpecialsValues();
    }

    /// <summary>
    /// m_Type reuses EffectName, the enum the owning effect uses for m_EffectName. The three
    /// duration settings are plain floats, while m_RemovalAmount is a ModuleSpecialsValues created
    /// up front.
    /// </summary>
    [System.Serializable]
    public class EffectManipulationCategory
    {
        public EffectName m_Type;
        public string m_Tag;
        public float m_DurationModifier;
        public float m_DurationPercentage;
        public float m_DurationCap;
        public ModuleSpecialsValues m_RemovalAmount = new ModuleSpecialsValues();
    }

    [System.Serializable]
    public class MovementCategory
    {
        public enum TeleportType
        {
            Entity,
            Target,
            Offset,
            SpawnedEntity
        }

        public float m_KnockbackAngle;
        public TeleportType m_TeleportType;
        public Vector3 m_TeleportTargetOrOffset;
        public string m_TeleportToTag;
        public bool m_TeleportStopMomentum;
        public bool m_UnlimitedNitro;

        /// <summary>
        /// Only the speed multiplier and knockback force are ModuleSpecialsValues; the knockback
        /// angle stays a plain float.
        /// </summary>
        public ModuleSpecialsValues m_SpeedMultiplier = new ModuleSpecialsValues();
        public ModuleSpecialsValues m_KnockbackForce = new ModuleSpecialsValues();
    }

    /// <summary>
    /// m_VisibleToTag and m_InvisibleToTag have no initializer, so on a new instance they are null
    /// rather than empty arrays. m_Multiplier and m_AbsoluteValue are both created up front.
    /// </summary>
    [System.Serializable]
    public class SystemManipulationCategory
    {
        public WeaponType m_WeaponType;
        public EquipmentType m_EquipmentType;
        public EntityType m_EntityType;
        public string m_Tag;
        public string[] m_VisibleToTag;
        public string[] m_InvisibleToTag;

        public ModuleSpecialsValues m_Multiplier = new ModuleSpecialsValues();
        public ModuleSpecialsValues m_AbsoluteValue = new ModuleSpecialsValues();
    }

    /// <summary>
    /// Pairs a group number with a list of indices. The list is created empty, so a new instance
    /// can be iterated without a null check.
    /// </summary>
    [System.Serializable]
    public class GroupIndices
    {
        public int m_Group;
        public List<int> m_IndicesToActivate = new List<int>();
    }

    [System.Serializable]
    public class EntitySpawnCategory
    {
        /// <summary>
        /// Separate from AreaCategory.OffsetType. Both have Relative and Actual at 0 and 1, but
        /// only this one has RandomWithinRadius, so the two enums are not interchangeable.
        /// </summary>
        public enum OffsetType
        {
            Relative,
            Actual,
            RandomWithinRadius
        }

        /// <summary>
        /// World is 0 and the default for m_Type. The other members name projectile start and end
        /// points, ending with the two parabolic variants at 7 and 8.
        /// </summary>
        public enum SpawnType
        {
            World,
            ProjectileUserToTarget,
            ProjectileTargetToUser,
            ProjectileUserToSource,
            ProjectileTargetToSource,
            ProjectileSourceToUser,
            ProjectileSourceToTarget,
            ProjectileParbolicImpactPositionToRandomDirection,
            ProjectileParbolicOffsetIsAngleOffsetInDegrees
        }

        public SpawnType m_Type;

        /// <summary>
        /// Separate prefabs are kept for the server side and the client side.
        /// </summary>
        [ClickableList(0)]
        public GameObject m_ServerEntityPrefab;

        [ClickableList(0)]
        public GameObject m_ClientEntityPrefab;

        public int m_MaxAmount;
        public Vector3 m_Offset;
        public OffsetType m_OffsetType;
        public float m_Radius;
        public string m_TeleportToTag;
        public bool m_IgnoreGroundAlignment;

        [Guid]
        public int m_ModuleGuidToAdd;

        public ModuleSpecialsValues m_NumberToSpawn = new ModuleSpecialsValues();

        public bool m_SpawnFromWeapon;
        /// <summary>
        /// New instances start with elevation bounds of 2 and 5, target-only collision and sphere
        /// casting off, and a sphere-cast radius of 1.
        /// </summary>
        public float m_MinElevationAngle = 2;
        public float m_MaxElevationAngle = 5;
        public bool m_CollisionWithTargetOnly = false;
        public bool m_UseSphereCast = false;
        public float m_SphereCastRadius = 1f;

        /// <summary>
        /// Seeds m_NumberToSpawn with Init(1, 1). This runs for every new EntitySpawnCategory,
        /// including the one ModuleEffect's constructor creates, before any saved values are
        /// applied.
        /// </summary>
        public EntitySpawnCategory()
        {
            m_NumberToSpawn.Init(1, 1);
        }
    }

    [System.Serializable]
    public class VFXCategory
    {
        /// <summary>
        /// The blank lines only group members visually, and values run on without gaps: OneShot is
        /// 0, RemoveOnAnimationEvent 5, OverrideMaterial 6, RemoveOverride 9, WeaponVFXModification
        /// 10 and FireTracers 12.
        /// </summary>
        public enum VFXType
        {
            OneShot,
            ForDuration,
            SwapForDuration,
            ContinueAnimation,
            OnAnimationEvent,
            RemoveOnAnimationEvent,

            OverrideMaterial,
            OverrideShader,
            OverrideTint,
            RemoveOverride,

            WeaponVFXModification,
            WeaponVFXModificationRemove,

            FireTracers

        }
        public enum MaterialPropertyType
        {
            Color,
            Vector,
            Float,
            Range,
            TexEnv
        };

        /// <summary>
        /// A shader property named by m_Name together with its kind;
        /// OverrideData.m_NewMaterialParameters holds an array of these.
        /// </summary>
        [System.Serializable]
        public class MaterialProperty
        {
            public string m_Name;
            public MaterialPropertyType m_Type;
        }

        public enum VFXBehaviours
        {
            Default,
            Tether,
            Orient
        }

        /// <summary>
        /// BotOnly is 0, so m_ApplyTo starts at BotOnly.
        /// </summary>
        public enum ApplyTo
        {
            BotOnly,
            WeaponsOnly,
            BotAndWeapons
        }

        [System.Serializable]
        public class OverrideData
        {
            [ClickableList(0)]
            public Material m_ReplacementMaterial;

            [ClickableList(0)]
            public Shader m_ReplacementShader;

            public Color m_TwoToneColourA;
            public Color m_TwoToneColourB;

            public int m_Priority;
            // This should only be defined if it's a swap
            [ClickableList(0)]
            public Material m_MaterialToReplace;

            // This should only be defined if it's a swap
            [ClickableList(0)]
            public Shader m_ShaderToReplace;

            public float m_TransitionDuration;

            public float m_Frequency;
            public bool m_MaintainMaterialParameters;

            /// <summary>
            /// No initializer, so this array stays null until assigned or loaded.
            /// </summary>
            public MaterialProperty[] m_NewMaterialParameters;
        }

        [System.Serializable]
        public class WeaponData
        {
            public WeaponType m_WeaponType;
            public string m_WeaponTag;
            /// <summary>
            /// Starts at -1, whereas WeaponVFXModification.m_WeaponIndex has no initializer and
            /// starts at 0.
            /// </summary>
            public int m_WeaponIndex = -1;
        }

        [System.Serializable]
        public class WeaponVFXModification
        {
            public enum WeaponVFXOverrideType
            {
                BeamPrefab,
                BeamNoTargetPrefab,
                OverheatChargePrefab,
                CoolingPrefab,
                ProjectileVFXPrefab,
                MuzzleFlashVFXPrefab,
                ImpactVFXPrefab,
                BodyVFXPrefab,
                MeleeAttackVFXPrefab_Light,
                MeleeAttackVFXPrefab_Medium,
                MeleeAttackVFXPrefab_Heavy,
                FullyChargedVFXPrefab,
                ImpactDecal
            }

            public bool m_Additional;
            public int m_WeaponIndex;
            /// <summary>
            /// Defaults to MuzzleFlashVFXPrefab (5) instead of the zero member BeamPrefab.
            /// </summary>
            public WeaponVFXOverrideType m_Type = WeaponVFXOverrideType.MuzzleFlashVFXPrefab;
            public int m_Priority;
            public bool m_Special;
        }

        [System.Serializable]
        public class TracerData
        {
            /// <summary>
            /// New tracer data starts with module prefabs on, a fire rate of 0.25 and one tracer
            /// per cone shot.
            /// </summary>
            public bool m_UseModulePrefabs = true;
            public float m_FireRate = 0.25f;
            public int m_ConeMaxTracersPerShot = 1;
        }

        public bool m_Active;

        [Guid(typeof(VFXEffectID))]
        public int m_VFXReference;

        public bool m_AtWorldPointOnly;

        public bool m_UseSeverityToModifyTimeline;

        public int m_MinStackSizeForActivation;

        public VFXType m_Type;

        public VFXBehaviours m_Behaviours;

        /// <summary>
        /// Typed as Affector, not the outer Anchor enum, so it accepts Area and Attacker but no
        /// world-point value. m_AtWorldPointOnly is a separate flag.
        /// </summary>
        public Affector m_Anchor;

        public ApplyTo m_ApplyTo;

        /// <summary>
        /// VFXCategory has no constructor, so m_WeaponRestriction, m_MaterialOverrideData,
        /// m_WeaponVFXModificationData and m_TracerData are null on a new VFXCategory until values
        /// are assigned or loaded. This includes the instance ModuleEffect's constructor makes.
        /// </summary>
        public WeaponData m_WeaponRestriction;


        [ClickableList(1)]
        public GameObject m_Prefab;

        public string m_AttachPoint;

        public string m_TetherToPoint;

        [Guid(typeof(VFXEffectID))]
        public int m_VFXReferenceToChange;

        public Faction m_Faction;

        public string m_VisiblityOverrideTag;

        public string m_OnAnimationEvent;

        public OverrideData m_MaterialOverrideData;

        public WeaponVFXModification m_WeaponVFXModificationData;

        public TracerData m_TracerData;
    }

    /// <summary>
    /// New areas start as a Sphere (AreaType 0) with a radius, height-or-range and cone angle of 1
    /// and a zero offset. m_IgnoreResultsWithTags has no initializer and starts null.
    /// </summary>
    [System.Serializable]
    public class AreaCategory
    {
        public enum TargetSelection
        {
            All,
            Allies,
            Enemies,
            Source,

        }
        public enum AreaType
        {
            Sphere,
            Cylinder,
            Cone,
        }
        public enum OffsetType
        {
            Relative,
            Actual,
        }

        public TargetSelection m_TargetSelection;
        public bool m_IncludeSource;
        public AreaType m_AreaType;
        public float m_Radius = 1;
        public float m_HeightOrRange = 1;
        public float m_ConeAngle = 1;
        public ModuleSpecialsValues m_MaxTargets = new ModuleSpecialsValues();
        public bool m_DisableRaycast;
        public Vector3 m_Offset = Vector3.zero;
        public OffsetType m_OffsetType;
        public bool m_NoRaycastFromBotForOffset;
        public float m_MaxTerrainHeightAdjustment = 100f; // default value
        public string[] m_IgnoreResultsWithTags;

    }

    /// <summary>
    /// m_Indices has no initializer, so it is null, not empty, on a new instance, while
    /// m_ActivateReference starts at 0.
    /// </summary>
    [System.Serializable]
    public class ChainEffectCategory
    {
        public int[] m_Indices;

        [Guid]
        public int m_ActivateReference;
    }

    [System.Serializable]
    public class ModuleCategory
    {
        [Guid]
        public int m_ModuleGuid;
    }

    [System.Serializable]
    public class RedirectCategory
    {
        /// <summary>
        /// Source is 2 and Attacker 3 here but 3 and 4 in Affector, so values cannot be cast
        /// between the two enums. DamageBackToOrigin and HealingBackToOrigin, at 4 and 5, have no
        /// Affector counterpart.
        /// </summary>
        public enum Redirect
        {
            User,
            Target,
            Source,
            Attacker,
            DamageBackToOrigin,
            HealingBackToOrigin
        }

        public Redirect m_RedirectTo;

        public ModuleSpecialsValues m_Percentage = new ModuleSpecialsValues();

        public bool m_ApplyRemainderToSelf;

        public bool m_ApplyStatReduction;

        public bool m_TreatRedirecterAsAttacker = false;

        public string m_RedirectToSpawnedEntityTag;
    }

    [System.Serializable]
    public class ProximityData
    {
        /// <summary>
        /// This enum starts with None rather than the All used by the other filters here, so a new
        /// ProximityData reads as None.
        /// </summary>
        public enum FilterType
        {
            None,
            Allies,
            Enemies,
            Source,
        }

        public float m_Radius;
        public bool m_TargetTriggeringEntity;
        public FilterType m_Filter;
        public bool m_DestroyOnBreach;
    }

    /// <summary>
    /// Reuses the WeaponType, DamageType and HealthType enums, so each of these fields starts at
    /// All, and m_Tag starts null.
    /// </summary>
    [System.Serializable]
    public class TriggerData
    {
        public WeaponType m_WeaponType;
        public DamageType m_DamageType;
        public HealthType m_HealthType;
        public string m_Tag;
    }

    /// <summary>
    /// Holds a second TriggerType, separate from the effect's own m_Trigger, and it starts at
    /// OnActivation (0).
    /// </summary>
    [System.Serializable]
    public class FireTriggerCategory
    {
        public TriggerType m_TriggerToFire;
    }

    /// <summary>
    /// The effect-level defaults differ from the enums' zero members. m_Trigger starts at
    /// OnTargetHit rather than OnActivation, and m_Affector and m_Anchor start at Target rather
    /// than User.
    /// </summary>
    public ModuleSpecialsValues m_ChanceToApply = new ModuleSpecialsValues();
    public TriggerType m_Trigger = TriggerType.OnTargetHit;
    public Affector m_Affector = Affector.Target;
    public Anchor m_Anchor = Anchor.Target;

    /// <summary>
    /// Unlike the three values seeded in the constructor, m_Duration is not passed to Init there.
    /// </summary>
    public ModuleSpecialsValues m_Duration = new ModuleSpecialsValues();

    public float m_TickRate = 1.0f;

    /// <summary>
    /// Both a single tag and a tag array are kept, and the array starts null.
    /// </summary>
    public string m_Tag;
    public string[] m_Tags;

    [Guid(typeof(ChainEffect))]
    public int m_ChainReference;

    public EffectName m_EffectName;

    public StackType m_StackType = StackType.Stack;

    public ModuleSpecialsValues m_StackAmount = new ModuleSpecialsValues();

    /// <summary>
    /// A plain int defaulting to 5, whereas the stack amount is a ModuleSpecialsValues.
    /// </summary>
    public int m_MaxStackSize = 5;

    public bool m_DisplayMissOnChanceToApply;

    public ModuleSpecialsValues m_ThreatPoints = new ModuleSpecialsValues();

    public float m_RadiusForVFX = 1.0f;

    public bool m_DurationCannotBeModified;

    public bool m_StackSourceDependent;

    public UserPerTickAnimation m_UserPerTickAnimation;

    public TriggerData m_TriggerData;

    public ProximityData m_ProximityData;

    [ClickableList(1)]
    public GameObject m_SourceRadiusVFXPrefab;

    [ClickableList(1)]
    public GameObject m_AllyRadiusVFXPrefab;

    [ClickableList(1)]
    public GameObject m_EnemyRadiusVFXPrefab;

    [ClickableList(1)]
    public GameObject m_UserRadiusVFXPrefab;

    /// <summary>
    /// Every effect carries every category block, whatever its m_EffectName, and the constructor
    /// fills each of them.
    /// </summary>
    public EffectModifierCategory m_EffectModifierCategoryData;

    public ConditionalCategory m_ConditionalCategoryData;

    public OutputCategory m_OutputCategoryData;

    public EffectManipulationCategory m_EffectManipulationCategoryData;

    public MovementCategory m_MovementCategoryData;

    public SystemManipulationCategory m_SystemManipulationCategoryData;

    public EntitySpawnCategory m_EntitySpawnCategoryData;

    public VFXCategory m_VFXCategoryData;

    public AreaCategory m_AreaCategoryData;

    public ChainEffectCategory m_ChainEffectCategoryData;

    public ModuleCategory m_ModuleCategoryData;

    public bool m_PreserveOnDeath;

    public RedirectCategory m_RedirectCategoryData;

    public FireTriggerCategory m_FireTriggerCategoryData;

    /// <summary>
    /// Builds the fifteen nested blocks first, then seeds the ModuleSpecialsValues: ChanceToApply
    /// and StackAmount with Init(1, 1), and ThreatPoints with Init(0, 0). The explicit false
    /// assignments match the bool defaults.
    /// </summary>
    public ModuleEffect()
    {
        m_EffectModifierCategoryData = new EffectModifierCategory();
        m_ConditionalCategoryData = new ConditionalCategory();
        m_OutputCategoryData = new OutputCategory();
        m_EffectManipulationCategoryData = new EffectManipulationCategory();
        m_MovementCategoryData = new MovementCategory();
        m_SystemManipulationCategoryData = new SystemManipulationCategory();
        m_EntitySpawnCategoryData = new EntitySpawnCategory();
        m_VFXCategoryData = new VFXCategory();
        m_AreaCategoryData = new AreaCategory();
        m_ChainEffectCategoryData = new ChainEffectCategory();
        m_ModuleCategoryData = new ModuleCategory();
        m_RedirectCategoryData = new RedirectCategory();
        m_ProximityData = new ProximityData();
        m_TriggerData = new TriggerData();
        m_FireTriggerCategoryData = new FireTriggerCategory();

        m_ChanceToApply.Init(1, 1);
        m_StackAmount.Init(1, 1);
        m_ThreatPoints.Init(0, 0);
        m_DurationCannotBeModified = false;
        m_PreserveOnDeath = false;
    }
}

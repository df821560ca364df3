/*
 * Configuration for one module: its effect groups, damage numbers, prefabs, buff display text,
 * unlock data and item accessors. When a copy other than the registered one wakes, it walks its
 * effects for modules they add or spawn. It instantiates each of those once per pass as its own
 * child, using static sets shared by nested calls. OnDestroy reverses the instance count for such
 * copies. The queries for tags, weapon type, transformation blocking and maximum range scan every
 * effect in every group, and the range query recurses into referenced modules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A pair of floats addressed by index. Index 0 maps to m_Val1 and any other index maps to m_Val2,
/// so 1, -1 and 5 all reach m_Val2.
/// </summary>
[Serializable]
public class ModuleSpecialsValues
{
    public float m_Val1;
    public float m_Val2;

    public float this[int index]
    {
        set
        {
            if (index == 0)
            {
                m_Val1 = value;
            }
            else
            {
                m_Val2 = value;
            }
        }
        get
        {
            if (index == 0)
            {
                return m_Val1;
            }
            else
            {
                return m_Val2;
            }
        }
    }

    public void Init(float v1, float v2)
    {
        m_Val1 = v1;
        m_Val2 = v2;
    }
}

public class ModuleData : AbstractConfigData, ModuleDataCategory
{
    // This is the uid that links this file to the server wermdata item
    [CatalogueRequiredThing]
    public int m_uid;

    public List<ModuleEffectGroup> m_ModuleEffects = new List<ModuleEffectGroup>();

    public bool m_DisplayMissOnChanceToApply = false;

    public ModuleSpecialsValues m_ChanceToApply = new ModuleSpecialsValues();

    public ModuleSpecialsValues m_SpecialHealthDamage = new ModuleSpecialsValues();
    public ModuleSpecialsValues m_SpecialShieldDamage = new ModuleSpecialsValues();


    /// <summary>
    /// Both base damages default to 50 until the asset sets other values.
    /// </summary>
    public float m_BaseHealthDamage = 50f;
    public float m_BaseShieldDamage = 50f;

    public float m_IRCGain = 5;

    
    public ModuleEffect.DamageType m_DamageType = ModuleEffect.DamageType.Physical;
    public float m_VehicleDamageMultiplier = 1f;
    public bool m_MainTargetOnly;
    public bool m_ApplyImpact = true;
    public bool m_HoldAnimationForDuration;
    
    /// <summary>
    /// Range only limits inspector input to 1–8. The constructor passes both ratings to
    /// CodeUtils.Unused.
    /// </summary>
    [SerializeField, Range(1, 8)]
    public int m_HealthRating = 1;
    [SerializeField, Range(1, 8)]
    public int m_ShieldRating = 1;

    [ResourcePath(1)]
    public GameObject m_ProjectilePrefab;
    [ResourcePath(1)]
    public GameObject m_BeamPrefab;
    [ResourcePath(1)]
    public GameObject m_BeamNoTargetPrefab;
	
	[ResourcePath(1)]
	public GameObject m_OverheatChargePrefab;
	[ResourcePath(1)]
	public GameObject m_CoolingPrefab;

    [ResourcePath(1)]
    public GameObject m_ProjectileVFXPrefab;
    [ResourcePath(1)]
    public GameObject m_MuzzleFlashVFXPrefab;
    [ResourcePath(1)]
    public GameObject m_ImpactVFXPrefab;
    [ResourcePath(1)]
    public GameObject m_ImpactDecal;
    [ResourcePath(1)]
    public GameObject m_BodyVFXPrefab;

    [ResourcePath(1)]
    public GameObject m_FullyChargedVFXPrefab;

    [ResourcePath(1)]
    public GameObject m_SourceActivationVFXPrefab;

    /// <summary>
    /// Three prefab slots are allocated by default.
    /// </summary>
    [ResourcePath(1)]
    public GameObject[] m_MeleeAttackVFXPrefab = new GameObject[3];


    public DualWeaponFireMode m_DualWeaponFireMode = DualWeaponFireMode.Alternating;

    public enum DualWeaponFireMode
    {
        Alternating,
        Simultaneous
    }

    /// <summary>Loading layers of a module's assets: its VFX prefabs come with the client layer.</summary>
    public static class LoadPhase
    {
        public const int NonCritical = AssetGroups.Client;
    }

    [CatalogueRequiredThing]
    public int m_BuffIcon;
    [CatalogueRequiredThing]
    public int m_BuffIconGeneric;

    public TextID m_BuffName;
    public TextID m_BuffDescription;
    public TextID m_BuffCategory;
    public TextID m_BuffShortCategory;


    public bool excludeFromDatabase = false;

    public ItemUnlockData m_itemUnlockData;

    [BundleName( "Modules/", true)]
    public string[] namesForAudio;
    [BundleName("Weapons/", true)]
    public string[] m_NamesForAudioProjectile;

    public bool m_ActivationDoesNotRevealCloakPosition = false;

    public string m_DeathScreenIcon;

    /// <summary>
    /// Field initializers run before this body, so the value objects already exist. Chance to apply
    /// becomes 1 and 1, and both special damages become 100 and 200.
    /// </summary>
    public ModuleData()
    {
        m_ChanceToApply.Init(1f, 1f);
        m_SpecialHealthDamage.Init(100f, 200f);
        m_SpecialShieldDamage.Init(100f, 200f);
        CodeUtils.Unused(m_HealthRating);
        CodeUtils.Unused(m_ShieldRating);
    }

    public int GetItemUID()
    {
        return m_uid;
    }

    public TextID GetLocalisedNameTextID()
    {
        return m_BuffName;
    }

    public TextID GetLocalisedDescriptionTextID()
    {
        return m_BuffDescription;
    }

    /// <summary>
    /// Always empty, whatever the asset holds.
    /// </summary>
    public string GetIconName()
    {
        return string.Empty;
    }

    /// <summary>
    /// Returns a new one-element array holding the element type's default value.
    /// </summary>
    public RecipeItem[] GetRecipe()
    {
        return new RecipeItem[1];
    }

    public bool GetExcludeFromDatabase()
    {
        return excludeFromDatabase;
    }


    public ItemUnlockData GetItemUnlockData()
    {
        return m_itemUnlockData;
    }

    /// <summary>
    /// Leaves the module registered under this uid in ModuleManager alone and only processes other
    /// copies. It goes on only when IncrementModuleDataInstantiateCount returns true.
    /// </summary>
    private void Awake()
    {
        if (this == ModuleManager.GetModule(this.m_uid))
        {
            return;
        }

        if (!ModuleManager.IncrementModuleDataInstantiateCount(this.m_uid))
        {
            return; // Already instantiated
        }

        // Only the outermost call creates the two static sets and clears them in finally. A nested
        // Awake that runs while they exist sees them non-null and joins the same pass.
        bool thisCallStartedAHashSet = false;
        try
        {
            if (alreadyInstantiatedThisTree == null)
            {
                thisCallStartedAHashSet = true;
                alreadyInstantiatedThisTree = new HashSet<int>();
                alreadyInstantiatedAsParent = new HashSet<int>();
            }
            // The tree set records every uid seen in this pass. The parent set records only the
            // uids whose Awake is still running on this chain, and this uid is removed from it
            // once its effects are walked.
            alreadyInstantiatedThisTree.Add(this.m_uid);
            alreadyInstantiatedAsParent.Add(this.m_uid);
            for (int i = 0; i < m_ModuleEffects.Count; i++)
            {
                for (int k = 0; k < m_ModuleEffects[i].m_Effects.Count; k++)
                {
                    int refUid = 0;
                    // Only Module_Add and the two EntitySpawn effect names carry a module
                    // reference. The continue in the default case moves on to the next effect in
                    // the loop.
                    switch (m_ModuleEffects[i].m_Effects[k].m_EffectName)
                    {
                        case ModuleEffect.EffectName.Module_Add:
                            refUid = m_ModuleEffects[i].m_Effects[k].m_ModuleCategoryData.m_ModuleGuid;
                            break;
                        case ModuleEffect.EffectName.EntitySpawn_SpawnEntity:
                        case ModuleEffect.EffectName.EntitySpawn_Projectile:
                            refUid = m_ModuleEffects[i].m_Effects[k].m_EntitySpawnCategoryData.m_ModuleGuidToAdd;
                            break;
                        default:
                            continue;
                    }
                    if (refUid == 0)
                    {
                        continue; // No ref set
                    }
                    // The uid is marked before the lookup, so each referenced module is handled at
                    // most once per pass, and a uid with no module is not looked up again.
                    if (!alreadyInstantiatedThisTree.Contains(refUid))
                    {
                        alreadyInstantiatedThisTree.Add(refUid);
                        ModuleData reference = ModuleManager.GetModule(refUid);
                        if (reference)
                        {
                            // This module instantiates a module as a child, so that when the child is instantiated, it has this module as its
                            // (possibly only) parent. We do this because TWUnits and TWDecepticons store data against parents of modules rather
                            // than possibly identical children.
                            InternalConfigUtils.InstantiateAsChild(this, ref reference);
                        }
                    }
                    else if (alreadyInstantiatedAsParent.Contains(refUid))
                    {
                        // Reached when the uid was already seen and its Awake is still on the
                        // current chain. For example, if A adds B and B adds A, and B wakes inside
                        // A's pass, B finds A in both sets and logs this instead of instantiating
                        // A again. The message lists the chain's uids in hex.
                        Debug.LogWarning("Modules " + alreadyInstantiatedAsParent.Select(a => a.ToString("X")).SetToString() + " are recursively dependent! (Not necessary a problem - Sam would know better than I Alex do - but I want to see if and when we see these messages in the build on buildhost.example, since it might explain a crash.)");
                    }
                }
            }
            alreadyInstantiatedAsParent.Remove(this.m_uid);
        }
        finally
        {
            // Running this in finally resets the shared sets even when the walk throws, so the
            // next outermost Awake starts with fresh sets.
            if (thisCallStartedAHashSet)
            {
                alreadyInstantiatedThisTree = null;
                alreadyInstantiatedAsParent = null;
            }
        }
    }
    /// <summary>
    /// Static, so these sets are shared by every ModuleData, and they are null outside an Awake
    /// pass.
    /// </summary>
    private static System.Collections.Generic.HashSet<int> alreadyInstantiatedThisTree;
    private static System.Collections.Generic.HashSet<int> alreadyInstantiatedAsParent;

    /// <summary>
    /// Mirrors Awake: only copies other than the registered module decrement the count, and nothing
    /// happens when the ModuleManager registry is not instantiated.
    /// </summary>
    private void OnDestroy()
    {
        if (RegistrySingleton<ModuleManager>.isInstantiated && this != ModuleManager.GetModule(this.m_uid))
        {
            ModuleManager.DecrementModuleDataInstantiateCount(this.m_uid);
        }
    }


    /// <summary>
    /// Matches with exact, case-sensitive Equals. It checks the group tags first, then each
    /// effect's single m_Tag, then each effect's m_Tags array, and returns on the first hit.
    /// </summary>
    public bool ContainsTag(string tagName)
    {

        for (int i = 0; i < m_ModuleEffects.Count; i++)
        {
            // From data describing the Data, not the data describing the effect individually.
            if (m_ModuleEffects[i].m_Tags != null)
            {
                for (int j = 0; j < m_ModuleEffects[i].m_Tags.Length; ++j)
                {

                    if (m_ModuleEffects[i].m_Tags[j].Equals(tagName)) return true;
                }
                // From data describing each Effect in this module
                for (int j = 0; j < m_ModuleEffects[i].m_Effects.Count; ++j)
                {
                    if (m_ModuleEffects[i].m_Effects[j] != null)
                    {
                        if (m_ModuleEffects[i].m_Effects[j].m_Tag != null)                      // Single Tag
                        {
                            if (m_ModuleEffects[i].m_Effects[j].m_Tag.Equals(tagName)) return true;

                        }
                        if (m_ModuleEffects[i].m_Effects[j].m_Tags != null)                     // Multiple Tags
                        {
                            for (int k = 0; k < m_ModuleEffects[i].m_Effects[j].m_Tags.Length; ++k)
                            {
                                if (m_ModuleEffects[i].m_Effects[j].m_Tags[k] != null)
                                {
                                    if (m_ModuleEffects[i].m_Effects[j].m_Tags[k].Equals(tagName))
                                        return true;
                                }
                            }
                        }
                    }
                }
            }
        }
        return false;
    }


    /// <summary>
    /// A null array gives false. Null, empty and whitespace-only names are skipped, and the first
    /// name that matches gives true.
    /// </summary>
    public bool ContainsTag(string[] tagNames)
    {
        if (tagNames != null)
        {
            for (int inNames = 0; inNames < tagNames.Length; ++inNames)
            {
                if (tagNames[inNames] != null && !string.IsNullOrWhiteSpace(tagNames[inNames]) &&
                    ContainsTag(tagNames[inNames]))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Looks only at Output_Damage and Output_Heal effects and returns the first weapon type found
    /// in group order, then effect order, that is not Invalid, Current or Tagged. It returns
    /// Invalid when none qualifies.
    /// </summary>
    public ModuleEffect.WeaponType GetWeaponTypeFromEffects()
    {
        for (int i = 0; i < m_ModuleEffects.Count; i++)
        {
            for (int j = 0; j < m_ModuleEffects[i].m_Effects.Count; j++)
            {
                if (m_ModuleEffects[i].m_Effects[j] != null)
                {
                    if (m_ModuleEffects[i].m_Effects[j].m_EffectName == ModuleEffect.EffectName.Output_Damage
                        || m_ModuleEffects[i].m_Effects[j].m_EffectName == ModuleEffect.EffectName.Output_Heal)
                    {
                        if (m_ModuleEffects[i].m_Effects[j].m_OutputCategoryData.m_WeaponType != ModuleEffect.WeaponType.Invalid
                            && m_ModuleEffects[i].m_Effects[j].m_OutputCategoryData.m_WeaponType != ModuleEffect.WeaponType.Current
                            && m_ModuleEffects[i].m_Effects[j].m_OutputCategoryData.m_WeaponType != ModuleEffect.WeaponType.Tagged)
                        {
                               return m_ModuleEffects[i].m_Effects[j].m_OutputCategoryData.m_WeaponType;
                        }
                    }
                }
            }
        }
        return ModuleEffect.WeaponType.Invalid;
    }

    /// <summary>
    /// True if any effect in any group is SystemManipulation_PreventTransformation.
    /// </summary>
    public bool BlocksTransformation()
    {
        for (int i = 0; i < m_ModuleEffects.Count; i++)
        {
            for (int j = 0; j < m_ModuleEffects[i].m_Effects.Count; j++)
            {
                if (m_ModuleEffects[i].m_Effects[j] != null)
                {
                    if (m_ModuleEffects[i].m_Effects[j].m_EffectName == ModuleEffect.EffectName.SystemManipulation_PreventTransformation)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Always None, whatever the effects are.
    /// </summary>
    public AbilityCategory GetAbilityCategory()
    {
        return AbilityCategory.None;
    }


    public float GetMaxEffectRange()
    {
        // Modules that add or spawn each other lead back here; one already being searched adds
        // nothing more.
        if (m_searchingMaxEffectRange)
        {
            return 0f;
        }
        // The flag belongs to this instance. If A adds B and B adds A, the inner call on A returns
        // 0, so A's result is the largest of A's own areas and B's.
        m_searchingMaxEffectRange = true;
        float maxRange = 0f;
        for (int i = 0; i < m_ModuleEffects.Count; i++)
        {
            for (int j = 0; j < m_ModuleEffects[i].m_Effects.Count; j++)
            {
                if (m_ModuleEffects[i].m_Effects[j] != null)
                {
                    // Cone areas contribute m_HeightOrRange and every other area type contributes
                    // m_Radius. For example, a cone of height 12 next to a radius of 8 gives 12.
                    if (m_ModuleEffects[i].m_Effects[j].m_Affector == ModuleEffect.Affector.Area)
                    {
                        switch (m_ModuleEffects[i].m_Effects[j].m_AreaCategoryData.m_AreaType)
                        {
                            case ModuleEffect.AreaCategory.AreaType.Cone:
                                if (maxRange < m_ModuleEffects[i].m_Effects[j].m_AreaCategoryData.m_HeightOrRange)
                                {
                                    maxRange = m_ModuleEffects[i].m_Effects[j].m_AreaCategoryData.m_HeightOrRange;
                                }
                                break;
                            default:
                                if (maxRange < m_ModuleEffects[i].m_Effects[j].m_AreaCategoryData.m_Radius)
                                {
                                    maxRange = m_ModuleEffects[i].m_Effects[j].m_AreaCategoryData.m_Radius;
                                }
                                break;
                        }
                    }
                    else
                    {
                        // Non-area effects that add or spawn a module take that module's range.
                        switch (m_ModuleEffects[i].m_Effects[j].m_EffectName)
                        {
                            case ModuleEffect.EffectName.Module_Add:
                                // Only Module_Add and EntitySpawn_SpawnEntity are followed here,
                                // and EntitySpawn_Projectile is not.
                                ModuleData module = ModuleManager.GetModule(m_ModuleEffects[i].m_Effects[j].m_ModuleCategoryData.m_ModuleGuid);
                                if (module)
                                {
                                    float innerSearch = module.GetMaxEffectRange();
                                    if (innerSearch > maxRange)
                                    {
                                        maxRange = innerSearch;
                                    }
                                }
                                break;
                            case ModuleEffect.EffectName.EntitySpawn_SpawnEntity:
                                ModuleData spawnEntity = ModuleManager.GetModule(m_ModuleEffects[i].m_Effects[j].m_EntitySpawnCategoryData.m_ModuleGuidToAdd);
                                if (spawnEntity)
                                {
                                    float innerSpawnSearch = spawnEntity.GetMaxEffectRange();
                                    if (innerSpawnSearch > maxRange)
                                    {
                                        maxRange = innerSpawnSearch;
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
        // Cleared before returning so that later calls search this module again.
        m_searchingMaxEffectRange = false;
        return maxRange;
    }
    private bool m_searchingMaxEffectRange;
}

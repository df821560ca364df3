/*
 * Configures one piece of equipment: its effect module, cooldown, targets, animation permissions
 * and an optional condition. The animation flags are bit fields in groups of three, one bit per
 * weapon slot. The query methods find the bit for a slot by shifting that group's first flag left
 * by the slot number. Awake replaces the module with an instantiated child, and GetMaxEffectRange
 * turns the module's range or a text override into a display string.
 */
using System;
using UnityEngine;

public class EquipmentData : AbstractConfigData
{
    /// <summary>
    /// Slots of a bot's equipment list: 0 to 2 are the equipment keys, 3 the vehicle's, 4 the
    /// transformation action (the slot the combat tooltips show for it).
    /// </summary>
    public enum EquipmentIndex
    {
        TransformationAction = 4,
    }

    /// <summary>
    /// Unused occupies bit 4; the three weapon groups start at bits 1, 5 and 8, each three bits
    /// wide, and the shift-by-slot lookups below depend on that layout.
    /// </summary>
    [EnumDisplay(EnumDisplayMode.HideAndKeepOff)]
    public enum AnimationFlags
    {
        CanPlayUnarmed = ( 1 << 0 ),
        CanPlayWithWeapon1 = ( 1 << 1 ),
        CanPlayWithWeapon2 = ( 1 << 2 ),
        CanPlayWithWeapon3 = ( 1 << 3 ),
        Unused = ( 1 << 4 ),
        PlayAnimOnWeapon1 = ( 1 << 5 ),
        PlayAnimOnWeapon2 = ( 1 << 6 ),
        PlayAnimOnWeapon3 = ( 1 << 7 ),
        RemoveWeaponWhenPlayingAnimForWeapon1 = ( 1 << 8 ),
        RemoveWeaponWhenPlayingAnimForWeapon2 = ( 1 << 9 ),
        RemoveWeaponWhenPlayingAnimForWeapon3 = ( 1 << 10 )
    }


    public enum Affects
    {
        Self,
        Allies,
        Enemies,
        SelfAndAllies,
        SelfAndEnemies,
        AlliesAndEnemies,
        All
    }

    [System.Serializable]
    public class ConditionalData
    {
        public enum Condition
        {
            None,
            ShieldsRemainingGreaterThanPercentage,
            WithinRangeOfSpawnedEntityWithTag,
            IfHasModuleEffectWithTags,
            EntitiesWithinArea,
            IfDoesNotHaveModuleEffectWithTags
        }

        public Condition m_Condition;
        public string[] m_Tags;
        public float m_Value;

        // Broken up version of module.areaEffects
        public ModuleEffect.AreaCategory.AreaType m_AreaType;
        public ModuleEffect.AreaCategory.TargetSelection m_TargetSelection;
        public float m_Radius = 1f;
        public float m_Range = 1f;
        public float m_ConeAngle = 1f;
        public string[] m_IgnoreResultsWithTags;
    }

    public ModuleData module;
    public string icon;
    public float cooldownDuration;
    public bool immuneToDisableEffects;
    public AbilityCategory m_AbilityCategory;
    public Affects m_Affects;
    /// <summary>
    /// By default the equipment can be used unarmed or with any of the three weapons, and no
    /// play-on-weapon or weapon-removal bits are set.
    /// </summary>
    public AnimationFlags m_AnimationFlags = AnimationFlags.CanPlayUnarmed | AnimationFlags.CanPlayWithWeapon1 | AnimationFlags.CanPlayWithWeapon2 | AnimationFlags.CanPlayWithWeapon3;
    public ConditionalData m_ConditionalData = new ConditionalData();
    public float m_DurationOverride;
    public string m_RangeOverride;
    public float m_ThreatPoints;

    public bool RemoveWeaponWhenPlayingAnim( int _weaponSlot )
    {
        // Slots outside 0 to 2 have no flag and return false instead of shifting into an unrelated
        // bit.
        if ( _weaponSlot < 0 || _weaponSlot > 2 )
            return false;

        // Shifts bit 8 by the slot, so slot 2 gives bit 10, RemoveWeaponWhenPlayingAnimForWeapon3.
        AnimationFlags flag = (AnimationFlags)( (int)AnimationFlags.RemoveWeaponWhenPlayingAnimForWeapon1 << _weaponSlot );
        return ( m_AnimationFlags & flag ) == flag;
    }

    public bool CanPlayEquipmentAnim( int _slot )
    {
        if ( _slot > 2 )
            return false;

        // A negative slot means unarmed and checks CanPlayUnarmed instead of a weapon bit.
        if ( _slot < 0 )
            return ( m_AnimationFlags & AnimationFlags.CanPlayUnarmed ) == AnimationFlags.CanPlayUnarmed;

        AnimationFlags flag = (AnimationFlags)( (int)AnimationFlags.CanPlayWithWeapon1 << _slot );
        return ( m_AnimationFlags & flag ) == flag;
    }

    public bool CanPlayAnimOnWeapon(int _weaponSlot)
    {
        if (_weaponSlot < 0 || _weaponSlot > 2)
            return false;

        AnimationFlags flag = (AnimationFlags)((int)AnimationFlags.PlayAnimOnWeapon1 << _weaponSlot);
        return (m_AnimationFlags & flag) == flag;
    }

    void Awake()
    {
        // Replaces the module reference with an instantiated child of this equipment; a null
        // module stays null.
        InternalConfigUtils.InstantiateAsChild(this, ref module);
    }

    public string GetMaxEffectRange()
    {
        if ( module )
        {
            float effectRange = module.GetMaxEffectRange();
            // A zero module range falls through to the override, as does a missing module;
            // float.ToString formats with the current culture, so 12.5 can come out as "12.5" or
            // "12,5".
            if ( effectRange != 0f )
            {
                string range = effectRange.ToString();
                return range;
            }
        }

        // A null override gives "0", while an empty override string is returned as it is.
        if ( m_RangeOverride == null )
            return "0";

        return m_RangeOverride;
    }
}

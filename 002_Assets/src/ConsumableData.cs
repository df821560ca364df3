/*
 * Describes a consumable item: its type, effect module, cooldown, whether it can be used while
 * disabled and its ability category. It also holds the localisation, recipe and unlock data it
 * exposes through IGameItem getters, which return the serialized fields as they are.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ConsumableData : ScriptableObject, IGameItem
{
    /// <summary>
    /// None is 0, so a newly created asset defaults to no type; the other values count up from 1.
    /// </summary>
    public enum ConsumableType
    {
        None = 0,
        Consumable,
        Probe,
        Repair_Pack,
        Booster,
        RefinedEnergon,
        PowerCore,
        Revive,
        Upgrade
    };

    [talneria.ItemUID]
    public Int32 m_uid;
    public ModuleData module;
    public float cooldownDuration;
    public bool usableWhenDisabled;
    public AbilityCategory m_AbilityCategory;
    public ConsumableType type;

    public TextID localisedNameTextID;
    public TextID localisedDescriptionTextID;
    public string icon;
    public RecipeItem[] recipe;
    public bool excludeFromDatabase;
    public ItemUnlockData m_itemUnlockData;

    /// <summary>
    /// Returns the serialized array itself, so a caller that changes it changes this asset's
    /// recipe.
    /// </summary>
    public RecipeItem[] GetRecipe()
    {
        return recipe;
    }

    public Int32 GetItemUID()
    {
        return m_uid;
    }

    public String GetIconName()
    {
        return icon;
    }

    public TextID GetLocalisedNameTextID()
    {
        return localisedNameTextID;
    }

    public TextID GetLocalisedDescriptionTextID()
    {
        return localisedDescriptionTextID;
    }

    public bool GetExcludeFromDatabase()
    {
        return excludeFromDatabase;
    }

    public ItemUnlockData GetItemUnlockData()
    {
        return m_itemUnlockData;
    }

    public bool GetUsableWhenDisabled()
    {
        return usableWhenDisabled;
    }

    public AbilityCategory GetAbilityCategory()
    {
        return m_AbilityCategory;
    }
};

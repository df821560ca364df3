using System.Collections.Generic;
using UnityEngine;
using WelreLia;

[System.Serializable]
public class LootDropTableEntry 
{
    public enum LootDropTableEntryType
	{
		Null = 0,
		SubTable,
		Item
	}

	public enum LootDropTableRollType
	{
		AlwaysRoll = 0,
		Weighted,
		Weighted_ConsumableTable,
		Weighted_EnergonTable,
	}

	public LootDropTableEntryType 	tableEntryType = LootDropTableEntryType.Null;

	//the sub table here can refrence back to the man table creating a recursive layout!!
	public LootDropTable			subTable = null;

	public LootItem					item = null;
	public LootDropTableRollType 	rollType = LootDropTableRollType.Weighted;

	public int weighting = 1;

	public int minQuantity = 1;
	public int maxQuantity = 1;

	/// <summary>
	/// proportion scales a roll in [min, max], upper bound included, because the int Range excludes
	/// its top. For example min 2, max 4, roll 3 at 0.25 gives 0.75, which truncates to 0 and is
	/// raised to 1 because min &gt; 0. Null entries always give 1.
	/// </summary>
	public int GetRandomQuantity(float proportion)
	{
		switch(tableEntryType)
		{
			case LootDropTableEntryType.SubTable:
			case LootDropTableEntryType.Item:
			{
				// if the item quantity is constant, just return it
				// otherwise calculate our quantity based on the 'proportion'
				// which is the percentage amount we yield
				int qty = (int)(Random.Range(minQuantity, maxQuantity + 1) * proportion);
				// if we're not supposed to yield anything, ever, then return 0
				// otherwise return a min qty of 1 in later yield levels if this is supposed to yield something
				return (minQuantity > 0 && qty == 0 ? 1 : qty);
			}
			default:
			{
				return 1;
			}
		}
	}	
};

[System.Serializable]
public class LootDropTableWightModifier
{
	/// <summary>
	/// Defaults for the weight-modifier entries kept in commanderLevelWeightModifiers.
	/// </summary>
	public int consumableWeighting = 300;
	public int energonWeighting = 50;
}

// New drop table asset class. First pass, just to see if we can get
// this setup to work at all.
public class LootDropTable : ScriptableObject, IItem
{
    public class DebugOverrides
    {
        public DebugOverrides(float forcedLootPercentage, int forcedLootIndex, int forcedEnergon)
        {
            this.forcedLootPercentage = forcedLootPercentage;
            this.forcedLootIndex = forcedLootIndex;
            this.forcedEnergon = forcedEnergon;
        }

        public float forcedLootPercentage
        {
            get;
            private set;
        }

        public int forcedLootIndex
        {
            get;
            private set;
        }

        public int forcedEnergon
        {
            get;
            private set;
        }
    }

	[UidSection.Uid]
	public WelreLia.LootDropTable m_LootDropTableId;
	public TextID m_localisedNameTextID;
	public bool m_ExcludeFromDatabase;
    public ItemUnlockData m_itemUnlockData;
	public int m_ItemVersion;
	public List<LootDropTableEntry> items = new List<LootDropTableEntry>();	
	public List<LootDropTableWightModifier> commanderLevelWeightModifiers = new List<LootDropTableWightModifier>();

    /// <summary>
    /// Returns a one-slot array whose slot is null.
    /// </summary>
    public RecipeItem[] GetRecipe() {
        RecipeItem[] tmpRecipe = new RecipeItem[1];
        return tmpRecipe;
    }

    public int GetItemUID()
	{
		return (int)m_LootDropTableId;
	}
	
	public string GetIconName() {
		return string.Empty;
	}
	
	public TextID GetLocalisedNameTextID()
	{
		return m_localisedNameTextID;
	}
	
	/// <summary>
	/// The description reuses the name text ID.
	/// </summary>
	public TextID GetLocalisedDescriptionTextID()
	{
		return m_localisedNameTextID;
	}


    public bool GetExcludeFromDatabase()
    {
        return m_ExcludeFromDatabase;
    }

    public ItemUnlockData GetItemUnlockData() {
        return m_itemUnlockData;
    }

    public int GetVersion()
    {
        return m_ItemVersion;
    }

    public AbilityCategory GetAbilityCategory() {
        return AbilityCategory.None;
    }
}

/*
 * Defines a power core item asset: rarity, quality and category enums, a module, a weapon and a
 * recipe, plus the IGameItem accessors that return these fields. GetPowerCoreStrippedName drops
 * the rarity suffix from the uid's name. IsPowerCoreTheSameType uses that name together with the
 * category, so that different rarities of one core count as the same type.
 */
using WelreLia;

using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PowerCoreData : ScriptableObject, IGameItem
{
	public enum PowerCoreRarity
	{
		Common,
		Uncommon,
		Rare
	}

	public enum PowerCoreQuality
	{
		One,
		Two,
		Three
	}

	public enum PowerCoreCategory
	{
		Weapon,
		Attack,
		Defence,
		Utility
	}

	[Guid] public int m_uid;

	public ModuleData module;
	public PowerCoreRarity m_Rarity;
	public PowerCoreQuality m_Quality;
	public PowerCoreCategory m_Category;
	public WeaponId m_Weapon;
	[Guid(typeof(PowerCoreID))] public int m_PowerCoreID;
	public TextID localisedNameTextID;
	public TextID localisedDescriptionTextID;
	public string icon;
	public RecipeItem[] recipe;
	public bool excludeFromDatabase;
	public ItemUnlockData m_itemUnlockData;

	public System.Collections.Generic.List<WeaponId> m_Weapons = new System.Collections.Generic.List<WeaponId>();

	/// <summary>
	/// Looks both ids up in GameItemDatabase. It returns true only when both resolve to
	/// PowerCoreData, share a category, and have stripped names that string.CompareTo finds equal,
	/// as with Foo_Common and Foo_Rare. Any failed lookup gives false.
	/// </summary>
	public static bool IsPowerCoreTheSameType(PowerCores a, PowerCores b)
	{
		PowerCoreData ia = GameItemDatabase.GetItem((int)a) as PowerCoreData;
		PowerCoreData ib = GameItemDatabase.GetItem((int)b) as PowerCoreData;

		if (ia != null && ib != null && ia.m_Category == ib.m_Category)
		{
			string ca = ia.GetPowerCoreStrippedName();
			string cb = ib.GetPowerCoreStrippedName();

			if (ca.CompareTo(cb) == 0)
			{
				return true;
			}
		}
		return false;
	}

	public WelreLia.PowerCoreType GetUidType()
	{
		WelreLia.PowerCoreType[] uidTypes =
		{
			WelreLia.PowerCoreType.Common,
			WelreLia.PowerCoreType.Uncommon,
			WelreLia.PowerCoreType.Rare,
			WelreLia.PowerCoreType.Legendary
		};
		// Indexes by rarity ordinal, so Common, Uncommon and Rare map to the PowerCoreType at the
		// same position. The array order must follow PowerCoreRarity.
		return uidTypes[(int)this.m_Rarity];
	}

	/// <summary>
	/// Strips only the suffix matching this core's own rarity. For example, a Rare core named
	/// X_Rare gives X after removing 5 characters, while a Common core named X_Rare is returned
	/// unchanged.
	/// </summary>
	public string GetPowerCoreStrippedName()
	{
		string strippedName = UidUtils.GetUidName(m_uid);
		switch (m_Rarity)
		{
			case PowerCoreRarity.Common:
				if (strippedName.EndsWith("_Common"))
				{
					strippedName = strippedName.Remove(strippedName.Length - 7);
				}
				break;
			case PowerCoreRarity.Uncommon:
				if (strippedName.EndsWith("_Uncommon"))
				{
					strippedName = strippedName.Remove(strippedName.Length - 9);
				}
				break;
			case PowerCoreRarity.Rare:
				if (strippedName.EndsWith("_Rare"))
				{
					strippedName = strippedName.Remove(strippedName.Length - 5);
				}
				break;
			default:
				break;
		}

		return strippedName;
	}

	/// <summary>
	/// Weapon and Attack both map to Offensive, and a value outside the four members falls through
	/// to None.
	/// </summary>
	public static AbilityCategory GetAbilityCategoryFromPowerCoreCategory(PowerCoreData.PowerCoreCategory a)
	{
		if (a == PowerCoreData.PowerCoreCategory.Weapon || a == PowerCoreData.PowerCoreCategory.Attack)
		{
			return AbilityCategory.Offensive;
		}
		else if (a == PowerCoreData.PowerCoreCategory.Defence)
		{
			return AbilityCategory.Defensive;
		}
		else if (a == PowerCoreData.PowerCoreCategory.Utility)
		{
			return AbilityCategory.Utility;
		}
		return AbilityCategory.None;
	}

	#region ItemInterface

	public RecipeItem[] GetRecipe()
	{
		return recipe;
	}

	public int GetItemUID()
	{
		return m_uid;
	}

	public string GetIconName()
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

	public AbilityCategory GetAbilityCategory()
	{
		return GetAbilityCategoryFromPowerCoreCategory(m_Category);
	}

	#endregion ItemInterface
}

/*
 * Tint item asset holding a two-tone colour pair, its item and bot ids, localised text, an icon, a
 * recipe and unlock data. The IColourable methods only return these serialized fields.
 */
using UnityEngine;

[System.Serializable]
public class TintData : ScriptableObject, IColourable
{	
	/// <summary>
	/// Both ids carry the ItemUID attribute.
	/// </summary>
	[ItemUID]
	public int m_uid;
	[ItemUID]
	public int m_botuid;
	public Color twoToneColourA;
	public Color twoToneColourB;
	public bool m_bFreeTint = false;
	public TextID localisedNameTextID;
	public TextID localisedDescriptionTextID;
	public string icon;
	public RecipeItem[] recipe;
	public bool excludeFromDatabase = false;
	public ItemUnlockData m_itemUnlockData;

	public Color GetColourA() { return twoToneColourA; }
	public Color GetColourB() { return twoToneColourB; }
	public int GetBotUID() { return m_botuid; }
	public RecipeItem[] GetRecipe() { return recipe; }
	public int GetItemUID() { return m_uid; }
	public string GetIconName() { return icon; }
	public TextID GetLocalisedNameTextID() { return localisedNameTextID; }
	public TextID GetLocalisedDescriptionTextID() { return localisedDescriptionTextID; }
	public bool GetExcludeFromDatabase() { return excludeFromDatabase; }
	public ItemUnlockData GetItemUnlockData() { return m_itemUnlockData; }
	/// <summary>
	/// Tints have no ability, so this always returns None whatever the asset holds.
	/// </summary>
	public AbilityCategory GetAbilityCategory() { return AbilityCategory.None; }
}

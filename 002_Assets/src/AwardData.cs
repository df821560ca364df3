using System;
using UnityEngine;

[System.Serializable]
public class AwardData : ScriptableObject, IGameItem
{
    public enum RewardType
    {
        XPCommander,
        XPBot,
        Relics,
        // The fanfare screen lists energon rewards; after the others, so their numbers stay.
        ENERGON
    }
    [talneria.ItemUID]
    public Int32 m_uid;

    public TextID m_LocalisedNameTextID;
    public TextID m_LocalisedDescriptionTextID;
    public string m_Icon;

    public bool m_ExcludeFromDatabase = false; // only set to true for old entries in the database that we don't want to display anymore (e.g. old tutorials)

    public ItemUnlockData m_ItemUnlockData;

    /// <summary>
    /// Used for books/publications. Can contain default insert, but only if the loc entry has the corresponding {0} in it.
    /// </summary>
    public String[] m_DefaultInsert;

    /// <summary>
    /// Used for books/publications. Can contain default insert, but only if the loc entry has the corresponding {0} in it.
    /// </summary>
    public String[] m_DefaultInsertDesc;

    public int GetItemUID()
    {
        return m_uid;
    }

    public TextID GetLocalisedNameTextID()
    {
        return m_LocalisedNameTextID;
    }


    public TextID GetLocalisedDescriptionTextID()
    {
        return m_LocalisedDescriptionTextID;
    }

    public String GetIconName()
    {
        return m_Icon;
    }

    public RecipeItem[] GetRecipe()
    {
        // Returns a one-element array holding a null entry, not null and not an empty array.
        return new RecipeItem[1];
    }


    public bool GetExcludeFromDatabase()
    {
        return m_ExcludeFromDatabase;
    }

    public ItemUnlockData GetItemUnlockData()
    {
        return m_ItemUnlockData;
    }

    /// <summary>
    /// Gets the default name insert at the given index.
    /// </summary>
    /// <returns>The insert, or an empty string if there is none at that index.</returns>
    public String GetDefaultInsert( int _index )
    {
        // Throws if m_DefaultInsert is null, and a negative index is not checked.
        return ( _index < m_DefaultInsert.Length ? m_DefaultInsert[ _index ] : string.Empty );
    }

    /// <summary>
    /// Gets the default description insert at the given index.
    /// </summary>
    /// <returns>The insert, or an empty string if there is none at that index.</returns>
    public String GetDefaultInsertDesc( int _index )
    {
        // Throws if m_DefaultInsertDesc is null, and a negative index is not checked.
        return ( _index < m_DefaultInsertDesc.Length ? m_DefaultInsertDesc[ _index ] : string.Empty );
    }

    public AbilityCategory GetAbilityCategory()
    {
        return AbilityCategory.None;
    }


    /// <summary>
    /// Returns the text that will be used to display the items name.
    /// Warning - don't use this to get names to display on the GUI - many of the functions will add other tokens and substitutions if this isn't an award
    /// </summary>
    /// <returns> Non-localised name string</returns>
    public string GetName()
    {
        TextEntry nameTextEntry = TextManager.TextEntry( GetLocalisedNameTextID() );
        string name = ( nameTextEntry != null ? nameTextEntry.text : string.Empty );

        // Only formats when the first insert has text, so names without placeholders are left as
        // they are.
        if ( m_DefaultInsert != null && !StringUtils.IsNullOrWhiteSpace( GetDefaultInsert( 0 ) ) )
        {
            // String.Format throws a FormatException if the text refers to a placeholder index
            // beyond the number of inserts.
            name = String.Format( name, m_DefaultInsert );
        }

        return name;
    }


    /// <summary>
    /// Returns the text that will be used to display the items description.
    /// Warning - don't use this to get description to display on the GUI - many of the functions will add other tokens and substitutions if this isn't an award
    /// </summary>
    /// <returns> Non-localised description string</returns>
    public string GetDescription()
    {
        TextEntry descTextEntry = TextManager.TextEntry( GetLocalisedDescriptionTextID() );
        string desc = ( descTextEntry != null ? descTextEntry.text : string.Empty );

        // Same rule as GetName: formatting happens only when the first description insert has
        // text.
        if ( m_DefaultInsertDesc != null && !StringUtils.IsNullOrWhiteSpace( GetDefaultInsertDesc( 0 ) ) )
        {
            desc = String.Format( desc, m_DefaultInsertDesc );
        }

        return desc;
    }
}

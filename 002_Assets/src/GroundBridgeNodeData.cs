/*
 * A serialized asset for one node in a map hierarchy, from universe down to teleport. It holds
 * icon names, a map prefab and game mode references. Name and description come first from the map
 * scene of the game mode chosen for the faction, then from a stored localization key, and
 * otherwise are empty. The game mode lookup prefers the shared mode and only falls back to the
 * faction-specific slots when the shared one is null.
 */
using System;
using UnityEngine;

[Serializable]
public class GroundBridgeNodeData : ScriptableObject 
{
    public enum GroundBridgeNodeDataType
    {
        Universe,
        Galaxy,
        System,
        Planet,
        Continent,
        Teleport,
    }


    [SerializeField] string m_NodeNameLocalized;
    [SerializeField] string m_NodeDescriptionLocalized;
    [SerializeField] GroundBridgeNodeDataType m_type = GroundBridgeNodeDataType.Galaxy;
    public GroundBridgeNodeDataType type { get { return m_type; } }
    
    [SerializeField] GameObject m_mapPrefab;
    public GameObject mapPrefab { get { return m_mapPrefab; } }

    // Legacy
    [SerializeField] GameModeImpl m_gameMode;
    [SerializeField] GameModeImpl m_gameModeTier1;
    [SerializeField] GameModeImpl m_gameModeTier2;
    [SerializeField] GameModeImpl m_gameMode_Autobot;
    [SerializeField] GameModeImpl m_gameMode_Decepticon;

    [SerializeField] string m_TypeIcon;
    [SerializeField] string m_MapIcon;

    public string GetTypeIcon()
    {
        return m_TypeIcon;
    }

    public string GetMapIcon()
    {
        return m_MapIcon;
    }



    /// <summary>
    /// A set m_gameMode wins for every faction. When it is null, AUTOBOT and DECEPTICON get their
    /// own slot, and any other faction gets null.
    /// </summary>
    public GameModeImpl GetGameMode(Faction forFaction)
    {
        GameModeImpl gamemode = m_gameMode;
        if (m_gameMode == null)
        {
            if (forFaction == Faction.AUTOBOT)
            {
                gamemode = m_gameMode_Autobot;
            }
            else if (forFaction == Faction.DECEPTICON)
            {
                gamemode = m_gameMode_Decepticon;
            }
        }
        return gamemode;
    }

    /// <summary>
    /// Tier One and Tier Two replace the shared mode with their tier slot even when that slot is
    /// null. Every other tier gets m_gameMode.
    /// </summary>
    public GameModeImpl GetTieredGameMode(GroundBridgeTeleporter.Tier tier)
    {
        GameModeImpl gamemode = m_gameMode;
        if (tier == GroundBridgeTeleporter.Tier.One)
        {
            gamemode = m_gameModeTier1;
        }
        if (tier == GroundBridgeTeleporter.Tier.Two)
        {
            gamemode = m_gameModeTier2;
        }
        return gamemode;
    }

    public string GetNodeName(Faction forFaction)
    {
        GameModeImpl gamemode = GetGameMode(forFaction);
        if (gamemode != null && gamemode.map != null)
        {
            // The key is "Map" followed by the scene name, so a scene named Crater is looked up as
            // "MapCrater".
            return TextLookup.Localize("Map" + gamemode.map.sceneName);
        }
        if (!string.IsNullOrEmpty(m_NodeNameLocalized))
        {
            return LocalizedString.New(m_NodeNameLocalized).GetLocalizedText();
        }
        return string.Empty;
    }

    public string GetNodeDescription(Faction forFaction)
    {
        GameModeImpl gamemode = GetGameMode(forFaction);
        if (gamemode != null && gamemode.map != null)
        {
            string tag = "Map" + gamemode.map.sceneName + "Desc";
            // A faction other than AUTOBOT or DECEPTICON gets an empty suffix, so the second
            // lookup repeats the first.
            string suffix = (forFaction == Faction.AUTOBOT) ? "Autobot" : ((forFaction == Faction.DECEPTICON) ? "Decepticon" : string.Empty);
            // The plain "Map<scene>Desc" key is tried first, then the faction-suffixed key such as
            // "Map<scene>DescDecepticon".
            TextID id = TextLookup.Lookup(tag, true);
            if (id == TextID.Null)
            {
                id = TextLookup.Lookup(tag + suffix, true);
            }
            if (id == TextID.Null)
            {
                // When neither key resolves, the unsuffixed tag goes to Localize.
                return TextLookup.Localize(tag);
            }
            else
            {
                return TextManager.Text(id);
            }
        }
        if (!string.IsNullOrEmpty(m_NodeDescriptionLocalized))
        {
            return LocalizedString.New(m_NodeDescriptionLocalized).GetLocalizedText();
        }
        return string.Empty;
    }
}

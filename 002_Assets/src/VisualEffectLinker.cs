/*
 * Maintains a faction-specific link effect between two objects. The link shows while both are held
 * by the same faction and, when both objective IDs are valid, that faction's objective value meets
 * powerLevelThreashold. The check runs every frame, and only when OnlyLinkWhenChildFactionsMatch
 * is set. The effect starts at A's "EnergonPoint" child, targets B's, and is spawned once and kept
 * until the condition fails.
 */
using WelreLia;
using talneria;
using UnityEngine;

public class VisualEffectLinker : MonoBehaviour
{
    [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
    public enum Flags
    {
        OnlyLinkWhenChildFactionsMatch = 1,
        OnlyShowWhenInGameMapActive = 2,
    }

    public GameObject gameObjectA;

    public GameObject gameObjectB;

    public GameObject visualEffectPrefabAutobot;

    public GameObject visualEffectPrefabDecepticon;

    public Flags flags;

    [ObjectiveId]
    public int autobotPowerLevel;

    [ObjectiveId]
    public int decepticonPowerLevel;

    public int powerLevelThreashold;

    private VisualEffect vfxLink;

    private void Update()
    {
        if ((flags & Flags.OnlyLinkWhenChildFactionsMatch) == 0)
        {
            return;
        }
        Faction faction = GetFaction(gameObjectA);
        Faction faction2 = GetFaction(gameObjectB);
        bool isActive = true;
        // Two UNKNOWN factions count as matching, but no prefab is chosen for UNKNOWN, so nothing
        // spawns.
        if (faction != faction2)
        {
            isActive = false;
        }
        if (!ExtractorsAreOnline(faction))
        {
            isActive = false;
        }
        if (isActive)
        {
            // A live link is kept; if the effect has been destroyed, the Unity null check lets a
            // new one spawn.
            if (vfxLink != null)
            {
                return;
            }
            GameObject gameObject = null;
            if (faction == Faction.AUTOBOT)
            {
                gameObject = visualEffectPrefabAutobot;
            }
            else if (faction == Faction.DECEPTICON)
            {
                gameObject = visualEffectPrefabDecepticon;
            }
            if (!gameObject)
            {
                return;
            }
            GameObject gameObject2 = GameObjectExtensions.FindChildGameObjectByName(gameObjectA, "EnergonPoint", true);
            GameObject gameObject3 = GameObjectExtensions.FindChildGameObjectByName(gameObjectB, "EnergonPoint", true);
            // If either anchor is missing, nothing spawns and the next frame retries.
            if ((bool)gameObject2 && (bool)gameObject3)
            {
                vfxLink = VisualEffect.Play(gameObject, gameObject2.transform.position, 0u, null, null, null);
                if ((bool)vfxLink)
                {
                    vfxLink.Target = gameObject3.transform;
                }
            }
        }
        else if ((bool)vfxLink)
        {
            // Dropping the reference lets a fresh link spawn when the condition holds again.
            vfxLink.Stop(false, false);
            vfxLink = null;
        }
    }

    /// <summary>
    /// Returns UNKNOWN until GameModeManager is initialised. Otherwise it returns the faction of
    /// the first FactionComponent found on an active descendant, skipping the one on the object
    /// itself.
    /// </summary>
    private Faction GetFaction(GameObject gameObject)
    {
        if (!GameModeManager.IsInitialised)
        {
            return Faction.UNKNOWN;
        }
        FactionComponent[] componentsInChildren = gameObject.GetComponentsInChildren<FactionComponent>(true);
        if (componentsInChildren != null)
        {
            foreach (FactionComponent factionComponent in componentsInChildren)
            {
                if (!(factionComponent.gameObject == gameObject) && factionComponent.gameObject.activeInHierarchy)
                {
                    return factionComponent.GetFactionFromGameplayFaction();
                }
            }
        }
        return Faction.UNKNOWN;
    }

    /// <summary>
    /// If either objective ID is invalid, the check always passes. For example, with a threshold of
    /// 3, an objective value of 2 fails and 3 passes. For UNKNOWN, num stays 0, so it passes only
    /// when the threshold is 0 or less.
    /// </summary>
    private bool ExtractorsAreOnline(Faction faction)
    {
        bool result = true;
        if (UidUtils.IsUidValid(autobotPowerLevel) && UidUtils.IsUidValid(decepticonPowerLevel))
        {
            result = false;
            int num = 0;
            if (faction == Faction.AUTOBOT)
            {
                num = Objectives.GetObjective(autobotPowerLevel);
            }
            else if (faction == Faction.DECEPTICON)
            {
                num = Objectives.GetObjective(decepticonPowerLevel);
            }
			if (num >= powerLevelThreashold)
			{
                result = true;
			}
        }
        return result;
    }
}

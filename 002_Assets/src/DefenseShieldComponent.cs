/*
 * Shows a shield object and marks the owner invincible while at least one of its power-source
 * blueprint slots holds an active building of the same faction. Start resolves the shield object,
 * picks the power sources and caches the HealthComponent. Update then re-evaluates the sources
 * every frame and applies the result through SetShieldStatus. On an object with
 * DefenceHQComponent, the sources are the first link of each of its three paths. On any other
 * building, the source is the link that follows the building's own blueprint along the faction
 * HQ's paths.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DefenseShieldComponent : MonoBehaviour
{
    public GameObject m_shield;

    HealthComponent m_healthComponent;
    BlueprintTrigger m_blueprintTrigger;
    bool m_isShieldUp;
    /// <summary>
    /// Filled in Start; AddShieldPowerSource rejects nulls and duplicates.
    /// </summary>
    List<BlueprintTrigger> m_blueprintsThatPowerShields = new List<BlueprintTrigger>();


    void Start()
    {
        if (m_shield == null)
        {
            m_shield = GameObjectExtensions.FindChildGameObjectByTag(this.gameObject, "ObjectShield");
        }

        if (m_shield == null)
        {
            Logging.Logger.ErrorConcat(GameLog.GAME_COMPONENTS, "No Shield object to use with: ", this);
        }

        // Any faction other than AUTOBOT gets the Decepticon passable layer.
        GameObjectExtensions.SetLayerRecursive(m_shield, FactionProvider.GetFaction(this.gameObject) == Faction.AUTOBOT ? Layers.AutobotPassableIndex : Layers.DecepticonPassableIndex);


        //Get fist links of each path
        var defenseHQ = this.gameObject.GetComponent<DefenceHQComponent>();
        if (defenseHQ != null)
        {
            // FirstOrDefault yields null for an empty path, and AddShieldPowerSource ignores it.
            AddShieldPowerSource(defenseHQ.m_topPath.FirstOrDefault());
            AddShieldPowerSource(defenseHQ.m_middlePath.FirstOrDefault());
            AddShieldPowerSource(defenseHQ.m_bottomPath.FirstOrDefault());
        }
        else
        {
            MOBAObjectComponent mobaObject = this.gameObject.GetComponent<MOBAObjectComponent>();


            //The building's blueprint trigger will be our 'owner' 
            GameObject blueprint = mobaObject.GetBlueprint();
            m_blueprintTrigger = blueprint ? blueprint.GetComponent<BlueprintTrigger>() : null;

            if (m_blueprintTrigger == null)
            {
                Logging.Logger.ErrorConcat(GameLog.GAME_COMPONENTS, "Failed to get a 'BlueprintTrigger' Component, something is wrong: ", this, "\n", mobaObject, ":", blueprint);
                return;
            }

            //Process the level setup and see if this trigger is linked to anything
            GameModeRuleInventory gameModeInventory = GameModeManager.GetRule<GameModeRuleInventory>();
            GameObject defenceHQ = gameModeInventory.GetHQ(FactionProvider.GetFaction(this.gameObject));

            defenseHQ = defenceHQ.GetComponent<DefenceHQComponent>();

            //Find the next link...
            AddShieldPowerSource(defenseHQ.GetNextLink(blueprint));
        }


        m_healthComponent = this.gameObject.GetComponent<HealthComponent>();

        if (m_healthComponent == null)
        {
            Logging.Logger.Error(GameLog.GAME_COMPONENTS, "Failed to get HealthComponent");
        }
    }


    public void AddShieldPowerSource(GameObject a)
    {
        if (a == null)
            return;

        AddShieldPowerSource(a.GetComponent<BlueprintTrigger>());
    }


    public void AddShieldPowerSource(BlueprintTrigger a)
    {
        if (a == null)
            return;

        if (m_blueprintsThatPowerShields.Contains(a))
        {
            Logging.Logger.ErrorConcat(GameLog.GAME_COMPONENTS, "Already contains: ", a);
            return;
        }

        m_blueprintsThatPowerShields.Add(a);
    }


    void Update()
    {
        bool shouldShieldBeUp = ShouldShieldBeUp();

        SetShieldStatus(shouldShieldBeUp);
    }


    /// <summary>
    /// Returns true as soon as any source has a built object of this faction whose
    /// MOBAObjectComponent is active. With no sources, the shield stays down.
    /// </summary>
    bool ShouldShieldBeUp()
    {
        Faction faction = FactionProvider.GetFaction(this.gameObject);

        foreach (BlueprintTrigger a in m_blueprintsThatPowerShields)
        {
            var builtObj = a.GetBuiltObject();

            if (builtObj != null)
            {
                MOBAObjectComponent mobaObject = builtObj.GetComponent<MOBAObjectComponent>();

                if (mobaObject != null && FactionProvider.GetFaction(builtObj) == faction && mobaObject.IsActive())
                {
                    return true;
                }
            }
        }

        return false;
    }


    /// <summary>
    /// With no shield object it returns first, so invincibility and m_isShieldUp stay unchanged.
    /// </summary>
    void SetShieldStatus(bool a)
    {
        if (m_shield == null)
            return;

        // Comparing before writing avoids calling SetActive and SetInvincible every frame when
        // nothing has changed.
        if (m_shield.activeSelf != a)
        {
            m_shield.SetActive(a);
        }



        //If we are tracking health - set the shield status to invincible so that it's invincible...
        if (m_healthComponent != null && m_healthComponent.IsInvincible() != a)
        {
            m_healthComponent.SetInvincible(a);
        }

        m_isShieldUp = a;
    }


    public bool IsShieldUp()
    {
        return m_isShieldUp;
    }
}

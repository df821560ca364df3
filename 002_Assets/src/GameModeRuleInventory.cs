/*
 * Tracks the state of each faction in a lane-defence mode: its HQ object, the objects it has
 * created and its build inventory. Init seeds both inventories from the mode's json data, and the
 * Replicate RPCs overwrite them later. MOBAObjectCreated and MOBAObjectDestroyed keep the
 * per-faction object lists current. When an object with a DefenceHQComponent arrives, it becomes
 * that faction's HQ and is assigned as owner to every object tracked so far. SetLanes and SetHQ
 * fill the shared GameModeDefenceStatus lane lists, which GetDefenceStatus hands out. The
 * Get/Is/Does queries read components off the stored HQ objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jboy;
using Logging;
using UnityEngine;

public class GameModeRuleInventory : GameModeRule
{	
	// Decepticon / Autobot HQ
	private GameObject m_autobotHQ = null;
	/// <summary>
	/// Both HQ fields stay null until MOBAObjectCreated sees an object carrying a
	/// DefenceHQComponent and passes it to SetHQ.
	/// </summary>
	private GameObject m_decepticonHQ = null;
	
    //List of objects we keep track of
    public List<GameObject> m_activeObjectsAutobot = new List<GameObject>();
    /// <summary>
    /// Objects are added on creation and removed on destruction; Add does not check for duplicates.
    /// </summary>
    public List<GameObject> m_activeObjectsDecepticon = new List<GameObject>();

    // Inventories
    public InvData m_autobotInventory = new InvData();
    /// <summary>
    /// Init sets these counts once, and the Replicate RPCs below replace them wholesale.
    /// </summary>
    public InvData m_decepticonInventory = new InvData();

    // Defence status
    private GameModeDefenceStatus m_defenceStatus = new GameModeDefenceStatus();

    // ------------------------------------------------------------------------
    private void _Init(GameModeManager gameMode,IGameMode json)
    {        
    }

    
    // ------------------------------------------------------------------------
    public override void CleanUp()
    {
        // Only the tracking lists are emptied; the HQ references, inventories and defence status
        // keep their values.
        m_activeObjectsAutobot.Clear();
        m_activeObjectsDecepticon.Clear();
    }

    public override int GetScore(Faction faction)
    {
        // This rule reports -1 for every faction.
        return -1;
    }

    [RPC]
    public void ReplicateInventoryAutobot(int numCannon,int numTowerDefence,int numMedBay)
    {
        // The arguments map by position: numTowerDefence goes to the mining tower count, numMedBay
        // to the med bay count.
        m_autobotInventory.m_invTurretCount = numCannon;
        m_autobotInventory.m_invMiningTowerCount = numTowerDefence;
        m_autobotInventory.m_invMedBayCount = numMedBay;
    }

    [RPC]
    public void ReplicateInventoryDecepticon(int numCannon, int numTowerDefence, int numMedBay)
    {
        m_decepticonInventory.m_invTurretCount = numCannon;
        m_decepticonInventory.m_invMiningTowerCount = numTowerDefence;
        m_decepticonInventory.m_invMedBayCount = numMedBay;
    }

    public GameObject GetHQ(Faction faction)
    {
        // Get our faction
        if (faction == Faction.UNKNOWN) { return null; }
        // Any faction other than AUTOBOT and UNKNOWN reads the Decepticon HQ.
        GameObject HQObject = faction == Faction.AUTOBOT ? m_autobotHQ : m_decepticonHQ;
        return HQObject;
    }

    public float GetHQHealth(Faction faction)
    {
        // Here UNKNOWN is not filtered out, so it resolves to the Decepticon HQ like any other
        // non-Autobot value.
        GameObject hq = faction == Faction.AUTOBOT ? m_autobotHQ : m_decepticonHQ;
        if (hq)
        {
            HealthComponent healthComponent = hq.GetComponent<HealthComponent>();
            if (healthComponent)
            {
                // The normalised value is scaled to a percentage, e.g. 0.35 becomes 35; a missing
                // HQ or component also yields 0, so 0 does not tell apart a dead HQ and an
                // unregistered one.
                return healthComponent.GetNormalisedHealthValue()*100;
            }
        }

        return 0;
    }


    public bool IsHQUnderAttack(Faction faction)
    {
        GameObject hq = faction == Faction.AUTOBOT ? m_autobotHQ : m_decepticonHQ;

        if (hq)
        {
            InCombatComponent combatComp = hq.GetComponent<InCombatComponent>();

            if (combatComp)
            {
                // A registered HQ that has an InCombatComponent answers directly, with no error
                // logged.
                return combatComp.InCombat;
            }
        }

        // If we got to the end then failed somewhere
        Logger.Error(GameLog.GAME_MODE, "Failed to get if the " + faction + " is under attack");

        return false;
    }

    public bool DoesHQHaveShield(Faction faction)
    {
        GameObject hq = faction == Faction.AUTOBOT ? m_autobotHQ : m_decepticonHQ;

        if (hq)
        {
            DefenceHQComponent defHQ = hq.GetComponent<DefenceHQComponent>();
            if (defHQ != null)
            {
                // The shield state comes from the HQ's own DefenceHQComponent; a missing HQ or
                // component falls through to the error and returns false.
                return defHQ.HasSheildUp();
            }
        }

        // If we got to the end then failed somewhere
        Logger.Error(GameLog.GAME_MODE, "Failed to get if the " + faction + " HQ has shield");

        return false;
    }

    public GameModeDefenceStatus GetDefenceStatus()
    {
        return m_defenceStatus;
    }

    // ------------------------------------------------------------------------
    public override void Init(GameModeManager gameMode, IGameMode json)
    {
        // Both factions start with identical turret and mining tower counts taken from the json;
        // only the med bay count is fixed instead of read.
        m_autobotInventory.m_invTurretCount = json.invTurretCount;
        m_autobotInventory.m_invMiningTowerCount = json.invMiningTowerCount;
        // We don't care what RAT's are set to but we want it to have RATs
        m_autobotInventory.m_invMedBayCount = 500;
        

        m_decepticonInventory.m_invTurretCount = json.invTurretCount;
        m_decepticonInventory.m_invMiningTowerCount = json.invMiningTowerCount;
        // We don't care what RAT's are set to but we want it to have RATs
        m_decepticonInventory.m_invMedBayCount = 500;

        // Setup default settings the GameModeRule class
        _Init(gameMode, json);
    }

    // ------------------------------------------------------------------------
    /// <summary>
    /// Set the lanes ready for the game to start
    /// </summary>
    /// <param name="defenceLogic">Logic which has all the objects we need</param>
    public void SetLanes(GameObject defenceLogic)
    {
        // Each lane list is cleared before it is filled, so a repeated call replaces the previous
        // statuses instead of appending to them.
        LogicGameModeDefence defenceData = defenceLogic.GetComponent<LogicGameModeDefence>();

        // Top lane
        m_defenceStatus.m_topLaneStatuses.Clear();
        // The bool test skips both null entries and destroyed Unity objects; the new status is not
        // kept here, but the lane list is passed to its constructor.
        foreach (GameObject obj in defenceData.top)
        {
            if (obj)
            {
                new GameModeObjectStatus(obj, m_defenceStatus.m_topLaneStatuses);
            }
        }
        
        // Middle lane
        m_defenceStatus.m_centreLaneStatuses.Clear();
        foreach(GameObject obj in defenceData.middle)
        {
            if(obj)
            {
                new GameModeObjectStatus(obj, m_defenceStatus.m_centreLaneStatuses);
            }
        }
        
        // Bottom lane
        m_defenceStatus.m_bottomLaneStatuses.Clear();
        foreach (GameObject obj in defenceData.bottom)
        {
            if (obj)
            {
                new GameModeObjectStatus(obj, m_defenceStatus.m_bottomLaneStatuses);
            }
        }
    }

    /// <summary>
    /// Only an Autobot HQ rebuilds the three lane status lists, from its own path arrays, replacing
    /// whatever SetLanes put there; a Decepticon HQ is only stored.
    /// </summary>
    private void SetHQ(Faction faction, GameObject obj)
    {
        // set HQ
        if (faction == Faction.AUTOBOT)
        {
            DefenceHQComponent defHQ= obj.GetComponent<DefenceHQComponent>();

            // Top lane
            m_defenceStatus.m_topLaneStatuses.Clear();
            foreach (GameObject cachedGO in defHQ.m_topPath)
            {
                if (cachedGO)
                {
                    new GameModeObjectStatus(cachedGO, m_defenceStatus.m_topLaneStatuses);
                }
            }

            // Middle lane
            m_defenceStatus.m_centreLaneStatuses.Clear();
            foreach (GameObject cachedGO in defHQ.m_middlePath)
            {
                if (cachedGO)
                {
                    new GameModeObjectStatus(cachedGO, m_defenceStatus.m_centreLaneStatuses);
                }
            }

            // Bottom lane
            m_defenceStatus.m_bottomLaneStatuses.Clear();
            foreach (GameObject cachedGO in defHQ.m_bottomPath)
            {
                if (cachedGO)
                {
                    new GameModeObjectStatus(cachedGO, m_defenceStatus.m_bottomLaneStatuses);
                }
            }


            // Store the HQ gameobject incase we dont find the other one yet
            m_autobotHQ = obj;
        }
        else if (faction == Faction.DECEPTICON)
        {
            m_decepticonHQ = obj;
        }
    }

    private void UpdateLinks(GameObject HQObject, bool isReplug = true)
    {
    }

    // ------------------------------------------------------------------------
    public void MOBAObjectCreated(Faction faction, GameObject obj)
    {
        // Add to correct list
        if (faction == Faction.AUTOBOT)
        {
            // If the Autobot HQ has not been created yet this assigns null; the HQ branch below
            // reassigns every tracked object once the HQ arrives.
            m_activeObjectsAutobot.Add(obj);
            // assign HQ
            obj.GetComponent<MOBAObjectComponent>().SetOwningHQ(m_autobotHQ);
        }
        else
        {
            m_activeObjectsDecepticon.Add(obj);
            // assign HQ
            obj.GetComponent<MOBAObjectComponent>().SetOwningHQ(m_decepticonHQ);
        }

        // Set the right HQ
        if (obj.GetComponent<DefenceHQComponent>())
        {
            // The HQ was already added to its faction's list above, so the loop below also makes
            // the HQ its own owner.
            SetHQ(faction, obj);
            // Link all the objects to the HQ 
            List<GameObject> list = faction == Faction.AUTOBOT ? m_activeObjectsAutobot : m_activeObjectsDecepticon;
            foreach (var g in list)
            {
                g.GetComponent<MOBAObjectComponent>().SetOwningHQ(obj);
            }
        }
        else
        {
            //Update the links
            UpdateLinks(obj, true);
        }
    }

    // ------------------------------------------------------------------------
    public void MOBAObjectDestroyed(Faction faction, GameObject obj)
    {
        // Remove from correct list
        if (faction == Faction.AUTOBOT)
        {
            // Remove deletes only the first match, so an object added twice leaves one entry
            // behind.
            if (m_activeObjectsAutobot.Contains(obj))
            {
                m_activeObjectsAutobot.Remove(obj);
            }
        }
        else
        {
            if (m_activeObjectsDecepticon.Contains(obj))
            {
                m_activeObjectsDecepticon.Remove(obj);
            }
        }

        // Disconnect the links
        UpdateLinks(obj, false);
    }
}

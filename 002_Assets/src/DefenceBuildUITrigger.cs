/*
 * Drives a build node through the BlueprintTrigger on the same object. CanInteract asks the
 * blueprint whether this player may use it, and Interact toggles a selector HUD listing the
 * available ConstructedObject entries. Picking an entry calls Build with its name, which hands the
 * entry to the blueprint and sends the name to the server through the InitiateBuild RPC.
 * m_popupState records whether the HUD is open. The HUD is closed by a second Interact, by the
 * local player leaving the trigger, or by the player's death while it is open.
 */
using Assets.Scripts.Game.Events.HUD.NPC;
using System;
using System.Collections.Generic;
using UnityEngine;
using WelreLia;
using uLink;
using Logging;

/*
 * 
 * This script combines the function of drawing ConstructionUI menu with actual build commands.
 * 
 */

[System.SerializableAttribute()]
public class ConstructedObject
{
	public int				cost;
	/// <summary>
	/// Build, FindObjectToConstruct and the HUD's buildName all use this as the key, so two entries
	/// with the same name make the lookup return null.
	/// </summary>
	public string			name;
	public TextID			displayNameID;
	public GameObject		prefabToConstruct;
	public GameObject		buildingEffects;
	public String			icon;
	/// <summary>
	/// Only entries set to true get a button in ShowUI.
	/// </summary>
	public bool				available = true;
}

public class DefenceBuildUITrigger: ContextTrigger
{
	/// <summary>
	/// When true, Start needs exactly one m_constructList entry, ShouldHideVFX is not broadcast and
	/// the gizmo is drawn as a smaller yellow cube.
	/// </summary>
	public bool m_buildsTowersOnly = false;			// general or specific build node?
	public bool m_autoBuildFactional = false;		//	automatically use the team of the player (ignores factionalBuildings list)
	public Faction m_buildFaction;					//	override faction so this can to be built by either

	[Serializable]
	public class FactionalBuilding
	{		
		public Faction faction;
		public GameObject prefabToConstruct;
	}

	[Serializable]
	public class Output : LogicGate.Output
	{
		public bool useFaction;
		public Faction faction;
	}

	public List<FactionalBuilding>	factionalBuildings;
	public ConstructedObject[]		m_constructList;
	public List<LogicGate.Input>	vulnerableConditions;
	public List<Output>				onBuildingDestroyed;
	public GameObject				linkedCapturePoint;
	public GameObject				linkedShield;

	private BlueprintTrigger	m_blueprint;
	private bool				m_popupState = false;
	
	public bool m_interactable = true;


	public override void Start()
	{
		
		m_blueprint = gameObject.GetComponent<BlueprintTrigger>();

		if(m_blueprint == null)
		{
			Logging.Logger.Error( GameLog.TRIGGERS, "Failed to get Blueprint!");
		}

		// A tower node with zero or several entries returns before base.Start, so no objective
		// listener is registered for it.
		if (m_buildsTowersOnly && m_constructList.GetLength(0) != 1)
		{
			Logging.Logger.Error( GameLog.TRIGGERS, "Only one entry expected on: " + this);
			return;
		}
        
		base.Start();
	}

	public override bool CanInteract(GameObject interactingPlayer, out LocalizedString explainWhyNot)
	{
		if (!m_interactable)
		{
			explainWhyNot = null;
			return false;
		}

		// The component is fetched again here in case Start could not find it.
		if (m_blueprint == null)
		{
			m_blueprint = gameObject.GetComponent<BlueprintTrigger>();
			
			if (m_blueprint == null)
			{
				Logging.Logger.Error( GameLog.TRIGGERS, "CanInteract: m_blueprint is null", gameObject);
				explainWhyNot = null;
				return false;
			}
		}
		
		Faction pPlayerFaction = FactionProvider.GetFaction(interactingPlayer, true);
		Faction blueprintFaction = FactionProvider.GetFaction(m_blueprint.gameObject, true);

		// A blueprint with no faction can be used by anyone; otherwise only players of its faction
		// can use it.
		if(blueprintFaction != Faction.UNKNOWN && blueprintFaction != pPlayerFaction)
		{
			explainWhyNot = null;
			return false;
		}
		
		if(m_blueprint.IsInUse())
		{
			explainWhyNot = null;
			return false;
		}

		// A node that is already building, or already holds a built object, reports "In Use!" to
		// the player.
		if (m_blueprint.IsBuilding() || m_blueprint.GetBuiltObject() != null )
		{
			explainWhyNot = LocalizedString.New("In Use!");
			return false;
		}

		// The refusal text depends on whether this is a tower node or a general node.
		if (!m_blueprint.CanUse(pPlayerFaction))
		{
			if (m_buildsTowersOnly)
			{
				explainWhyNot = LocalizedString.New(TextID.UIGameDefenseNodeInvalid);
			}
			else
			{
				explainWhyNot = LocalizedString.New(TextID.UIGameDefenseSubNodeInvalid);
			}
			return false;
		}

		return base.CanInteract(interactingPlayer, out explainWhyNot);
	}

	/// <summary>
	/// Each call flips the HUD between shown and hidden, then passes the call on to the base class.
	/// </summary>
	public override void Interact(GameObject interactingPlayer)
	{
		if(!m_popupState)
		{
			ShowUI();
		}
		else
		{
			HideUI();
		}

		base.Interact(interactingPlayer);
	}

	/// <summary>
	/// Does nothing while the blueprint is in use; otherwise the chosen entry is set on the
	/// blueprint locally before the server is asked to build it.
	/// </summary>
	public void Build(String objectName)
    { 
		if(m_blueprint.IsInUse())
		{
			return;
		}

		ConstructedObject objectToBuild = FindObjectToConstruct(objectName);

		if (objectToBuild == null)
		{
			Logging.Logger.Error( GameLog.TRIGGERS, "Failed to get object to construct: " + objectName, this);
		}

		m_blueprint.SetPrefabToBuild(objectToBuild);

		networkView.RPC("InitiateBuild", uLink.RPCMode.Server, objectName);
	}

	// SHOW MENU
	private void ShowUI ()
	{
		m_popupState = true;
		
		// -------------------------------------------------------------
		// SET UP THE DATA
		AddSelectorHUDMessage tuUISelectorHUDEvent = new AddSelectorHUDMessage ();		
		List<DefenceSelection> info = new List<DefenceSelection> ();

		int i = 0;
		// Gives each shown entry a button slot in order: the first gets slot 1, the second 5, the
		// third 3. Unavailable entries do not advance i, so they use no slot.
		int[] positions = {1,5,3,0,6,2,4};

		foreach (ConstructedObject cObject in m_constructList)
		{	    
			if (cObject.available)
			{
				DefenceSelection si = new DefenceSelection();
				si.cost = cObject.cost;
				si.icon = cObject.icon;
				si.name = cObject.displayNameID;
				si.canAffordTextID = TextID.UIGameConstructionSelect;
				si.cantAffordTextID = TextID.UIGameConstructionNotEnoughEnergon;
				si.buildName = cObject.name;
				si.buildUITrigger = this;
				si.buttonAction = ButtonAction.build;
				si.buttonPosition = (TUUISelectorHUD.ButtonPosition) positions[i];
				
				i++;
				
				info.Add (si);
			}
		}

		tuUISelectorHUDEvent.owningObject = this.gameObject;
		tuUISelectorHUDEvent.selections = info;
		tuUISelectorHUDEvent.titleText = "Select device to construct";
		tuUISelectorHUDEvent.scale = Vector3.one;
		tuUISelectorHUDEvent.position = Vector3.zero;

		EventDispatcher.instance.DispatchEvent (tuUISelectorHUDEvent, true);
	
		// SEND OUT MESSAGES
		if (!m_buildsTowersOnly)
		{
			// Only general nodes tell their children to hide VFX while the menu is open.
			gameObject.BroadcastMessage("ShouldHideVFX",true);
		}

		// HideUI removes this handler. Removing a handler that was never added does nothing in C#,
		// so calling HideUI from exit or Cancel while the HUD is closed is harmless.
		PlayerControlClient.localPlayer.GetComponent<HealthComponent>().m_DeathEvent += OnDeath;
	}

	public void HideUI ()
	{
		m_popupState = false;
	
		RemoveSelectorHUDMessage tuUIHideSelectorHUDEvent = new RemoveSelectorHUDMessage ();	
		tuUIHideSelectorHUDEvent.owningObject = this.gameObject;
		EventDispatcher.instance.DispatchEvent (tuUIHideSelectorHUDEvent, true);

		if (!m_buildsTowersOnly)
		{
			gameObject.BroadcastMessage("ShouldHideVFX", false);
		}

		PlayerControlClient.localPlayer.GetComponent<HealthComponent>().m_DeathEvent -= OnDeath;
	}

    public void Cancel()
    {
        HideUI();
    }

    void OnDeath(DeathEventInfo deathEvent)
	{
		HideUI();
	}

	/// <summary>
	/// Returns null both when no entry matches and when more than one does; the duplicate case is
	/// also logged.
	/// </summary>
	public ConstructedObject FindObjectToConstruct(string objectName)
	{
		ConstructedObject foundObject = null;
		foreach(ConstructedObject cOb in m_constructList)
		{
			if(cOb.name == objectName)
			{
				if(foundObject != null)
				{
					Logging.Logger.Error( GameLog.TRIGGERS, "Multiple entries called '" + objectName + "'");
					return null;
				}
				else
				{
					foundObject = cOb;
				}
			}
		}
		return foundObject;
	}

	/// <summary>
	/// Falls back to the prefab's own name, with a warning, when no entry uses this prefab.
	/// </summary>
	public string GetNiceNameOfPrefabToConstruct(GameObject prefab)
	{
		foreach(ConstructedObject cOb in m_constructList)
		{
			if(cOb.prefabToConstruct == prefab)
			{
				return cOb.name;
			}
		}
		Logging.Logger.Warning( GameLog.GAME_COMPONENTS, "Failed to get the nice name of the prefab to construct: " + prefab );
		return prefab.name;
	}

	bool IsAvailable(ConstructedObject conObj)
	{ 
		return conObj.available;
	}

	/// <summary>
	/// Only the local player's exit closes the menu and reaches the base class.
	/// </summary>
	public override void OnTriggerExit(Collider other) 
	{
		if( !ReferenceExtensions.IsLocalPlayer(other.gameObject) ) // only interested in the player
		{
			return;
		}

		HideUI();

		base.OnTriggerExit(other);
	}

	public override void OnTriggerEnter(Collider other)
	{
		if( !ReferenceExtensions.IsLocalPlayer(other.gameObject) ) // only interested in the player
		{
			return;
		}

		base.OnTriggerEnter(other);
	}
    // Debug Drawing
    private void OnDrawGizmos()
    {
        // Draws the cube in the node's local space, so it follows the node's position, rotation
        // and scale.
        Gizmos.matrix = transform.localToWorldMatrix;

        if (m_buildsTowersOnly)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawCube(Vector3.zero, new Vector3(15f, 1f, 15f));
        }
        else
        {
            Gizmos.color = Color.green;
            Gizmos.DrawCube(Vector3.zero, new Vector3(20f, 1f, 20f));
        }
        
        DebugDraw.DrawArrow(transform.position, transform.position+ transform.forward*3f, Color.blue, 16f, 1f, 0.5f);
    }
}

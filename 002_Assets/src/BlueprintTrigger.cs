/*
 * Runs a networked build spot that tracks whether it is occupied, which factions may use it, and
 * what has been built on it. The RPCs SetInUse, SetCanAutobotsUse, SetCanDecepticonsUse and
 * OnStartBuilding change that state and switch sibling components and child effects on or off
 * through BroadcastMessage. OnStartBuilding also spawns a drop-pod prefab as a child of the
 * trigger. Each frame, Update sends the built object's progress to the proxy HUD. CanUse and
 * GetExtractRateMultiplier answer queries from other code using the faction provider and the
 * faction that started the build.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BlueprintTrigger : uLink.MonoBehaviour, INetworkInfo
{
	public GameplayFactionId m_buildfaction = GameplayFactionId.NO_FACTION;
	/// <summary>
	/// Starts false so the first SetInUse call, made from Start, broadcasts the VFX state even when
	/// the value has not changed.
	/// </summary>
	private bool m_hasFirstSync;
	public MiningSite m_mingingSite;
	[HideInInspector]
	public bool m_InUse;
	private bool m_canAutotbotsUse = true;
	private bool m_canDecepticonsUse = true;
	public bool m_autoBuild;
	public bool m_autoBuildWithDropPod;
	public GameObject m_defaultBuildPrefab;
	public float m_baseExtractionMultiplier = 1f;
	public float m_activeFactionExtractionMultiplier = 2f;
	public GameObject m_builtObject;
	public GameModeObjectStatus m_status;
	public List<LogicCapturePoint.FactionObjectives> outputConstructedObjectives;
	public ProxyHUDComponent proxyHUDComponent;
	/// <summary>
	/// Set by OnStartBuilding or either SetPrefabToBuild overload; OnStartBuilding uses it to find
	/// the drop-pod prefab.
	/// </summary>
	private GameObject m_prefabToBuild;

	public void Start()
	{
		// Applies the serialized m_InUse value so the radar marker, context trigger, locator and
		// VFX match it from the first frame.
		SetInUse(m_InUse);
	}

	public void Update()
	{
		ShowTriggerStatusAsText();
	}

	public void ShowTriggerStatusAsText()
	{
		if (m_builtObject != null && proxyHUDComponent != null)
		{
			ConstructableComponent component = m_builtObject.GetComponent<ConstructableComponent>();
			if (component != null && component.IsBuilding())
			{
				// Progress is formatted to one decimal place, so 42.27 shows as "Building:
				// (42.3%)".
				proxyHUDComponent.UpdateBuildNotification(true, "Building: (" + component.GetProgress().ToString("0.0") + "%)");
			}
			else
			{
				proxyHUDComponent.UpdateBuildNotification(false, string.Empty);
			}
		}
	}

	[RPC]
	private void SetCanAutobotsUse(bool value)
	{
		m_canAutotbotsUse = value;
		// Both faction-permission RPCs turn the VFX back on whatever value they receive.
		this.gameObject.BroadcastMessage("SetVFXActive", true);
	}

	[RPC]
	private void SetCanDecepticonsUse(bool value)
	{
		m_canDecepticonsUse = value;
		this.gameObject.BroadcastMessage("SetVFXActive", true);
	}

	[RPC]
	private void SetInUse(bool value)
	{
		RadarMarker component = this.gameObject.GetComponent<RadarMarker>();
		// The bool cast is false when the component is missing or destroyed.
		if ((bool)component)
		{
			component.enabled = !value;
		}
		// VFX is only rebroadcast on a real change or on the first call; an in-use trigger hides
		// it.
		if (m_InUse != value || !m_hasFirstSync)
		{
			m_hasFirstSync = true;
			if (Application.isPlaying)
			{
				this.gameObject.BroadcastMessage("SetVFXActive", !value);
			}
		}
		m_InUse = value;
		// The collider is re-enabled on every call, whether the trigger is being freed or taken.
		this.gameObject.collider.enabled = true;
		ContextTrigger component2 = this.gameObject.GetComponent<ContextTrigger>();
		if ((bool)component2)
		{
			component2.enabled = !m_InUse;
		}
		LocatorHUDComponent component3 = this.GetComponent<LocatorHUDComponent>();
		if ((bool)component3)
		{
			component3.isVisible = !value;
		}
		if (!value)
		{
			// Freeing the trigger clears the build faction, so GetBuildFaction stops reporting the
			// previous builder.
			m_buildfaction = GameplayFactionId.NO_FACTION;
			this.gameObject.BroadcastMessage("ShouldHideVFX", false);
		}
	}

	[RPC]
	private void OnStartBuilding(GameplayFactionId buildfaction, string objectToBuild)
	{
		// Looks up the build option by name on the sibling DefenceBuildUITrigger, then
		// dereferences the result, so both the component and a matching entry are expected to
		// exist.
		ConstructedObject constructedObject = this.gameObject.GetComponent<DefenceBuildUITrigger>().FindObjectToConstruct(objectToBuild);
		m_buildfaction = buildfaction;
		m_prefabToBuild = constructedObject.prefabToConstruct;
		GameObject dropPodPrefab = GetDropPodPrefab(m_prefabToBuild);
		// Without a drop pod, the faction is still recorded and the VFX is still hidden; only the
		// spawn is skipped.
		if (dropPodPrefab == null)
		{
			Logging.Logger.Error(GameLog.TRIGGERS, "dropPodPrefab is null: " + m_prefabToBuild, this.gameObject);
		}
		else
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(dropPodPrefab, this.transform.position, this.transform.rotation) as GameObject;
			gameObject.GetComponent<FactionComponent>().faction = m_buildfaction;
			// Parenting under the trigger keeps the spawned pod at the trigger's position and in
			// its hierarchy.
			gameObject.transform.parent = this.transform;
		}
		this.gameObject.BroadcastMessage("ShouldHideVFX", true);
	}

	public void SetPrefabToBuild(GameObject objectToBuild)
	{
		m_prefabToBuild = objectToBuild;
	}

	public void SetPrefabToBuild(ConstructedObject objectToBuild)
	{
		m_prefabToBuild = objectToBuild.prefabToConstruct;
	}

	public void SetBuiltObject(GameObject builtObject)
	{
		m_builtObject = builtObject;
	}

	public bool IsInUse()
	{
		return m_InUse;
	}

	public GameObject GetBuiltObject()
	{
		return m_builtObject;
	}

	public Faction GetBuildFaction()
	{
		return FactionUtils.GetFactionFromGameplayFaction(m_buildfaction);
	}

	public bool IsBuilding()
	{
		if (m_builtObject == null)
		{
			return false;
		}
		ConstructableComponent component = m_builtObject.GetComponent<ConstructableComponent>();
		if (component != null)
		{
			return component.IsBuilding();
		}
		// A built object without a ConstructableComponent is logged and reported as not building.
		Logging.Logger.ErrorConcat(GameLog.TRIGGERS, "IsBuilding failed to get a Constructible Object for: ", m_builtObject);
		return false;
	}

	/// <summary>
	/// A missing FactionProvider logs an error but allows use. When the provider's faction is
	/// UNKNOWN or equals the asker's faction, the asker's own permission flag decides. Any other
	/// provider faction, or an asker that is neither Autobot nor Decepticon, is refused. Example:
	/// provider DECEPTICON and asker AUTOBOT gives false whatever m_canAutotbotsUse holds.
	/// </summary>
	public bool CanUse(Faction faction)
	{
		FactionProvider component = this.gameObject.GetComponent<FactionProvider>();
		if (!(bool)component)
		{
			Logging.Logger.Error(GameLog.TRIGGERS, "Requires a Faction Provider!");
			return true;
		}
		Faction faction2 = component.GetFaction();
		if (faction2 == Faction.UNKNOWN || faction2 == faction)
		{
			if (faction == Faction.AUTOBOT)
			{
				return m_canAutotbotsUse;
			}
			if (faction == Faction.DECEPTICON)
			{
				return m_canDecepticonsUse;
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// With defaults and an object built by Autobots, Autobots get 2 and Decepticons get 1; with
	/// nothing built, every faction gets the base value of 1.
	/// </summary>
	public float GetExtractRateMultiplier(Faction faction)
	{
		if (!(bool)m_builtObject)
		{
			return m_baseExtractionMultiplier;
		}
		if (faction == FactionUtils.GetFactionFromGameplayFaction(m_buildfaction))
		{
			return m_activeFactionExtractionMultiplier;
		}
		return m_baseExtractionMultiplier;
	}

	/// <summary>
	/// Returns null for a null prefab, with a warning, and for a prefab without a
	/// ConstructableComponent, silently.
	/// </summary>
	private GameObject GetDropPodPrefab(GameObject buildObject)
	{
		if (buildObject == null)
		{
			Logging.Logger.Warning(GameLog.TRIGGERS, "GetDropPodPrefab failed as object Null");
			return null;
		}
		ConstructableComponent component = buildObject.GetComponent<ConstructableComponent>();
		if (component != null)
		{
			return component.GetDropPodTimelinePrefab();
		}
		return null;
	}
}

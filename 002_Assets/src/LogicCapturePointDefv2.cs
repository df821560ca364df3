/*
 * A capture point variant driven by RPCs. It plays a drop pod timeline, records a networked
 * building object, toggles two shield objects and shows its locator marker only to the local
 * user's faction. The locator starts disabled in Awake. SetVisibility enables or disables it, and
 * that also sends its HUD add or remove event.
 */
using UnityEngine;
using uLink;
using WelreLia;

public class LogicCapturePointDefv2 : KOTHCapturePointComponent
{
	public TUUILaneColourCollection m_lanes;
	public TUUICapturePointColourCollection m_capturepoints;

	public GameObject DropPodTimeline;
	GameObject DropPod;
	public GameObject DropPod2;

	public GameObject DropPodBuilding_Auto;
	public GameObject DropPodBuilding_Decep;

	public GameObject Shields;
	public GameObject Shields02;

	GameplayFactionId gameplayFaction;

	public float knockbackAmount = 500;
	public float knockbackAngle = 30;
	public float impactRadius = 8.0f;

	public LogicCapturePointDefv2 m_nextPoint;
	public LogicCapturePointDefv2 m_prevPoint;
	public bool NoLanes;

    [ObjectiveDefinitionProperty]
    public int PowerSourceObjective;
    [ObjectiveDefinitionProperty]
    public int AutobotCapturedObjective;
    [ObjectiveDefinitionProperty]
    public int DecepticonCapturedObjective;

	LocatorHUDComponent locatorHUDComponent;
	
	void Awake()
	{
		locatorHUDComponent = GetComponent<LocatorHUDComponent>();
		if (locatorHUDComponent)
        	locatorHUDComponent.enabled = false;
	}

	[RPC]
	void DropPodFall(bool fall)
	{
		if (DropPodTimeline && fall)
			VisualEffect.Play(DropPodTimeline, this.transform.position, this.transform.rotation);
	}

	[RPC]
	void ActivateBuilding (uLink.NetworkViewID DropPodID)
	{
		// The view id is resolved to its GameObject, which overwrites DropPod2.
		uLink.NetworkView myNetworkView = uLink.NetworkView.Find(DropPodID);
		DropPod2 = myNetworkView.gameObject;
	}

	[RPC]
	void DeActivateBuilding ()
	{
    }

 	[RPC]
	void SetVisibility(Faction faction, bool visibility, bool requiresFlashing)
	{
		// The component is fetched again on each call rather than relying on the copy cached in
		// Awake.
		locatorHUDComponent = GetComponent<LocatorHUDComponent>();
		if (locatorHUDComponent && faction == RegistrySingleton<NetworkUserSingleton>.instance.GetFaction(true))
		{
			// Enabling reruns LocatorHUDComponent.OnEnable, which resets its tables and alpha. The
			// render state is set only for the matching faction as well.
			locatorHUDComponent.enabled = visibility;
			GameObjectExtensions.SetRenderState(this.gameObject, requiresFlashing);
		}
	}

	[RPC]
	void OnShielding (bool Shielding)
	{
		if(Shields) 
			Shields.SetActive(Shielding);
	}

	[RPC]
	void OnShielding02 (bool Shielding)
	{
		if(Shields02) 
			Shields02.SetActive(Shielding);
	}
}

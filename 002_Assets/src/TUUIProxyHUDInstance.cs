/*
 * Builds and runs the floating HUD widgets for one tracked object: nameplates, health and shield
 * bars, hitmarks, indicators and notifications. Start copies the show flags from the
 * ProxyHUDComponent and places each enabled prefab into one of several container objects, choosing
 * the container by faction and by whether the tracked object is a player or an NPC. Each
 * LateUpdate projects the object into the UI camera, recomputes the distance, facing and
 * line-of-sight flags, and fades whole containers in or out with TweenAlpha. Start reads the
 * component and manager without null checks, so SetProxyHUDComponent and SetProxyHUDManager must
 * be called before Start runs.
 */
using UnityEngine;
using uLink;

using System.Collections.Generic;

/// <summary>
/// One instance per tracked object. LateUpdate overwrites this object's transform position every
/// frame, so all containers and their widgets move with it.
/// </summary>
public class TUUIProxyHUDInstance : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Filled lazily in LateUpdate. When it is set, distance is measured from it and line of sight
    /// comes from its minimap data; otherwise the main camera is used for both.
    /// </summary>
    private GameObject localPlayer;
	
	private ProxyHUDComponent proxyHUDComponent;
	
	private TUUIProxyHUDManager proxyHUDManager;
	
	private GameObject instantiatedNameplate;
	
	private GameObject instantiatedHealthShieldBar;
	
	private GameObject instantiatedHealthBar;
	
	private GameObject instantiatedHitmarks;
	
	private GameObject instantiatedNeedHealIndicator;
	
	private GameObject instantiatedTargetThreatLevel;
	
	private GameObject instantiatedExpNotification;
	
	private GameObject instantiatedDeathMarker;
	
	private GameObject instantiatedGroupLeaderTargetMarking;
	
	private GameObject instantiatedLootCollectedNotification;
	
	private GameObject instantiatedAdvancedNPCNameplate;
	
	private GameObject instantiatedBuildNotification;
	
	private TUUIPlayerNameplate instantiatedNameplateComponent;
	
	private TUUIEnemyHealthShieldBar instantiatedHealthShieldBarComponent;
	
	private TUUIEnemyHealthBar instantiatedHealthBarComponent;
	
	private TUUIHitmarkEmitter instantiatedHitmarksComponent;
	
	private TUUINeedHealIndicator instantiatedNeedHealIndicatorComponent;
	
	private TUUITargetThreatLevel instantiatedTargetThreatLevelComponent;
	
	private TUUIExpNotifiction InstantiatedExpNotificationComponent;
	
	private TUUIDeathMarker InstantiatedDeathMarkerComponent;
	
	private TUUIGroupLeaderTargetMarking InstantiatedGroupLeaderTargetMarkingComponent;
	
	private TUUILootCollectNotification instantiatedLootCollectedNotificationComponent;
	
	private TUUIAdvancedNPCNameplate instantiatedAdvancedNPCNameplateComponent;
	
	private UILabel instantiatedBuildNotificationComponent;
	
	/// <summary>
	/// Copied from the ProxyHUDComponent in Start. The nameplate flag is also re-read every
	/// LateUpdate while the object is in range.
	/// </summary>
	private bool showNameplate;
	
	private bool showAdvancedNPCNameplate;
	
	private bool showHealthShieldBar;
	
	private bool showHealthBar;
	
	private bool showHitmarks;
	
	private bool showNeedHealIndicator;
	
	private bool showTargetThreatLevel;
	
	private bool showExpNotification;
	
	private bool showDeathMarker;
	
	private bool showGroupLeaderTargetMarking;
	
	private bool showLootCollectedNotification;
	
	private bool showBuildNotification;
	
	/// <summary>
	/// Used when the tracked health component is not the local player's own. For example, with the
	/// default of 50, hitmarks over another robot start 50 units above the anchor.
	/// </summary>
	public float proxyHitMarkYPos = 50.0f;
	
	public float ownHitMarkYPos;
	
	public float vehicleProxyHitmarkYPos;
	
	public float vehicleOwnHitmarkYPos;
	
	private float hitMarkYPos;
	
	public float healthShieldBarYPos = 20f;
	
	public float namePlateYPos;
	
	/// <summary>
	/// Threshold for inRange. The distance is compared with &lt;=, so a target exactly at this
	/// distance still counts as in range.
	/// </summary>
	private float maxDrawDistance;
	
	private float maxLongDrawDistance;
	
	/// <summary>
	/// Overwritten every LateUpdate with the current weapon's targeting range or
	/// startMaxLOSDrawDistance, whichever is larger.
	/// </summary>
	private float maxLOSDrawDistance;
	
	/// <summary>
	/// Snapshot taken in Start. Because LateUpdate rebuilds maxLOSDrawDistance from it, a value
	/// passed to SetMaxLOSDrawDistance only lasts if it is set before Start.
	/// </summary>
	private float startMaxLOSDrawDistance;
	
	/// <summary>
	/// These range and facing flags are recomputed by SetDistance each frame and then read by
	/// UpdateLOSElements and LateUpdate.
	/// </summary>
	private bool inFront;
	
	private bool inRange;
	
	private bool inDynamicRange;
	
	private bool inLongRange;
	
	private bool inLOSRange;
	
	private bool inLOS;
	
	private float distance;
	
	/// <summary>
	/// When it is above zero, the advanced NPC nameplate goes into the dynamic container. When it
	/// is zero, inDynamicRange is true only at a distance of exactly zero.
	/// </summary>
	private float advancedNameplateOverideDistance;
	
	public float needHealYPos = 100f;
	
	public float expNotificationXPos;
	
	public float expNotificationYPos;
	
	public float deathMarkerXPos;
	
	public float deathMarkerYPos;
	
	public float groupLeaderTargerMarkerYpos;
	
	public float groupLeaderTargetMarkerXPos;
	
	public float buildNotificationYPos = -40.0f;
	
	public GameObject nameplatePrefab;
	
	public GameObject healthShieldBarPrefab;
	
	public GameObject healthBarPrefab;
	
	public GameObject hitmarksPrefab;
	
	public GameObject needHealIndicatorPrefab;
	
	public GameObject targetThreatPrefab;
	
	public GameObject ExpNotificationPrefab;
	
	public GameObject deathMarkerPrefab;
	
	public GameObject groupLeaderTargetMarkingPrefab;
	
	public GameObject lootCollectedNotificationPrefab;
	
	public GameObject advancedNPCNameplatePrefab;
	
	public GameObject buildNotificationPrefab;
	
	/// <summary>
	/// Each container groups widgets that are shown and hidden together. Its TweenAlpha fades the
	/// whole group, and its children's TweenAlpha components are played alongside it.
	/// </summary>
	public GameObject longDistanceElementsContainer;
	
	public TweenAlpha longDistanceElementsTween;
	
	/// <summary>
	/// Holds the hitmarks. Unlike the other tweened containers, it is left alone by the cloaked
	/// branch of LateUpdate.
	/// </summary>
	public GameObject longDistanceIgnoreCloakContainer;
	
	public TweenAlpha longDistanceIgnoreCloakTween;
	
	public GameObject distanceElementsContainer;
	
	public TweenAlpha distanceElementsTween;
	
	public GameObject targetElementsContainer;
	
	public TweenAlpha targetElementsTween;
	
	public GameObject losElementsContainer;
	
	public TweenAlpha losElementsTween;
	
	public GameObject dynamicElementsContainer;
	
	public TweenAlpha dynamicElementTween;
	
	private PlayerControlClient playerControl;
	
	private WeaponControlClient weaponControlClient;
	
	private GameObject proxyInstanceOwner;
	
	public float offset;
	
	public int threatLevel;

	public ProxyHUDComponent GetProxyHUDComponent()
	{
		return proxyHUDComponent;
	}

	public void SetProxyHUDComponent(ProxyHUDComponent component)
	{
		proxyHUDComponent = component;
	}

	public void SetProxyHUDManager(TUUIProxyHUDManager manager)
	{
		proxyHUDManager = manager;
	}

	public TUUIProxyHUDManager GetProxyHudManager()
	{
		return proxyHUDManager;
	}

	public void SetProxyOwner(GameObject owner)
	{
		proxyInstanceOwner = owner;
	}

	public TUUIHitmarkEmitter GetHitmarksComponent()
	{
		return instantiatedHitmarksComponent;
	}

	public TUUIPlayerNameplate GetNameplateComponent()
	{
		return instantiatedNameplateComponent;
	}

	public TUUIExpNotifiction GetExpNotificationComponent()
	{
		return InstantiatedExpNotificationComponent;
	}

	public TUUIGroupLeaderTargetMarking GetGroupLeaderTargetMarking()
	{
		return InstantiatedGroupLeaderTargetMarkingComponent;
	}

	public TUUILootCollectNotification GetLootCollectedNotificationComponent()
	{
		return instantiatedLootCollectedNotificationComponent;
	}

	public void SetMaxDrawDistance(float drawDistance)
	{
		maxDrawDistance = drawDistance;
	}

	public void SetMaxLongDrawDistance(float drawDistance)
	{
		maxLongDrawDistance = drawDistance;
	}

	public void SetMaxLOSDrawDistance(float drawDistance)
	{
		maxLOSDrawDistance = drawDistance;
	}

	public bool GetInLongRange()
	{
		return inLongRange;
	}

	public GameObject ReturnOwner()
	{
		return proxyInstanceOwner;
	}

	public UILabel GetBuildNotificationComponent()
	{
		return instantiatedBuildNotificationComponent;
	}

	/// <summary>
	/// Dereferences proxyHUDComponent directly, so it must only be called after the component is
	/// set.
	/// </summary>
	public HealthComponent GetHealthComponent()
	{
		return proxyHUDComponent.healthComponent;
	}
	
	/// <summary>
	/// Chooses the own-player offsets when the tracked health component is the same object the UI
	/// reports for the local player, so hitmarks on the player's own robot or vehicle can sit at
	/// different heights.
	/// </summary>
	private void InstantiateHitmarks()
	{
		float robotYPos = proxyHitMarkYPos;
		float vehicleYPos = vehicleProxyHitmarkYPos;
		if (GetHealthComponent() == IGameUI.GetHealthComponent())
		{
			robotYPos = ownHitMarkYPos;
			vehicleYPos = vehicleOwnHitmarkYPos;
		}
		// Added under the ignore-cloak container, so the hitmarks are not hidden when the object
		// cloaks.
		instantiatedHitmarks = NGUITools.AddChild(longDistanceIgnoreCloakContainer, hitmarksPrefab);
		instantiatedHitmarksComponent = instantiatedHitmarks.GetComponent<TUUIHitmarkEmitter>();
		instantiatedHitmarksComponent.RobotHitmarkYPos = robotYPos;
		instantiatedHitmarksComponent.VehicleHitmarkYPos = vehicleYPos;
		instantiatedHitmarksComponent.proxyOwner = proxyInstanceOwner;
		instantiatedHitmarksComponent.gameObject.transform.localPosition = new Vector2(0f, robotYPos);
	}

	/// <summary>
	/// Three cases: a friendly player gets a bar in the distance container, but only when a local
	/// PlayerControlClient exists and is outside its inner base; an enemy player gets one in the
	/// LOS container; an NPC gets one in the target container.
	/// </summary>
	private void InstantiateHealthShieldBar()
	{
		if (proxyHUDComponent)
		{
			Faction proxyFaction = proxyHUDComponent.proxyFaction;
			if (proxyHUDComponent.isPlayer)
			{
				if (proxyFaction == IGameUI.GetFactionClient(null))
				{
					// If this check fails, nothing is instantiated and the component field stays
					// null. The check depends on Start assigning playerControl before calling this
					// method.
					if (playerControl && !playerControl.IsInInnerBase())
					{
						instantiatedHealthShieldBar = NGUITools.AddChild(distanceElementsContainer, healthShieldBarPrefab);
					}
				}
				else
				{
					instantiatedHealthShieldBar = NGUITools.AddChild(losElementsContainer, healthShieldBarPrefab);
				}
			}
			else
			{
				instantiatedHealthShieldBar = NGUITools.AddChild(targetElementsContainer, healthShieldBarPrefab);
			}
			// Guards the friendly-player case where no bar was created.
			if (instantiatedHealthShieldBar)
			{
				instantiatedHealthShieldBarComponent = instantiatedHealthShieldBar.GetComponent<TUUIEnemyHealthShieldBar>();
				instantiatedHealthShieldBarComponent.gameObject.transform.localPosition = new Vector3(0f, healthShieldBarYPos, 0f);
				instantiatedHealthShieldBarComponent.proxyHUDInstance = this;
				instantiatedHealthShieldBarComponent.targetHealthComponent = proxyHUDComponent.healthComponent;
				instantiatedHealthShieldBarComponent.proxyHUDManager = proxyHUDManager;
			}
		}
	}

	/// <summary>
	/// Always placed in the target container, so it only appears while the object is in range, in
	/// front, alive and the current UI target.
	/// </summary>
	private void InstantiateHealthBar()
	{
		instantiatedHealthBar = NGUITools.AddChild(targetElementsContainer, healthBarPrefab);
		instantiatedHealthBarComponent = instantiatedHealthBar.GetComponent<TUUIEnemyHealthBar>();
		instantiatedHealthBarComponent.gameObject.transform.localPosition = new Vector3(0f, healthShieldBarYPos, 40f);
		instantiatedHealthBarComponent.targetHealthComponent = proxyHUDComponent.healthComponent;
		instantiatedHealthBarComponent.proxyHUDManager = proxyHUDManager;
	}

	/// <summary>
	/// Fills in the display name provider on demand, then parents the nameplate by faction: an
	/// enemy nameplate goes into the LOS container, a friendly one into the long-distance
	/// container.
	/// </summary>
	private void InstantiatePlayerNameplate()
	{
		Faction proxyFaction = proxyHUDComponent.proxyFaction;
		if (proxyHUDComponent.playerDisplayNameProvider == null)
		{
			proxyHUDComponent.GetComponents();
		}
		if (proxyFaction != IGameUI.GetFactionClient(null))
		{
			// An enemy's nameplate lives under the LOS container, but this branch activates the
			// distance container.
			distanceElementsContainer.SetActive(true);
			instantiatedNameplate = NGUITools.AddChild(losElementsContainer, nameplatePrefab);
		}
		else
		{
			longDistanceElementsContainer.SetActive(true);
			instantiatedNameplate = NGUITools.AddChild(longDistanceElementsContainer, nameplatePrefab);
		}
		instantiatedNameplateComponent = instantiatedNameplate.GetComponent<TUUIPlayerNameplate>();
		instantiatedNameplateComponent.gameObject.transform.localPosition = new Vector2(0f, namePlateYPos);
		DisplayNameProviderClient playerDisplayNameProvider = proxyHUDComponent.playerDisplayNameProvider;
		if (playerDisplayNameProvider)
		{
			instantiatedNameplateComponent.displayNameProvider = playerDisplayNameProvider;
		}
		instantiatedNameplateComponent.proxyObject = proxyHUDComponent.gameObject;
	}

	/// <summary>
	/// NPC nameplates always go into the distance container. The shown name is the provider's
	/// displayName passed through TextManager.Text and set as an override.
	/// </summary>
	private void InstantiateNPCNameplate()
	{
		if (proxyHUDComponent.npcDisplayNameProvider == null)
		{
			proxyHUDComponent.GetComponents();
		}
		distanceElementsContainer.SetActive(true);
		instantiatedNameplate = NGUITools.AddChild(distanceElementsContainer, nameplatePrefab);
		instantiatedNameplateComponent = instantiatedNameplate.GetComponent<TUUIPlayerNameplate>();
		instantiatedNameplateComponent.gameObject.transform.localPosition = new Vector2(0f, namePlateYPos);
		NPCDisplayName npcDisplayNameProvider = proxyHUDComponent.npcDisplayNameProvider;
		if (npcDisplayNameProvider)
		{
			instantiatedNameplateComponent.proxyNameOverride = TextManager.Text(npcDisplayNameProvider.displayName);
		}
		instantiatedNameplateComponent.proxyObject = proxyHUDComponent.gameObject;
	}

	private void InstantiateNameplate()
	{
		if (proxyHUDComponent.isPlayer)
		{
			InstantiatePlayerNameplate();
		}
		else
		{
			InstantiateNPCNameplate();
		}
		// Set after either branch, so player and NPC nameplates both receive the manager's
		// grouping user.
		instantiatedNameplateComponent.groupingClient = proxyHUDManager.groupingUser;
	}

	/// <summary>
	/// Only NPCs that already have a name provider get this nameplate. GetComponents is called
	/// again before it is built, and the offset distance decides which container it goes into.
	/// </summary>
	private void InstantiateAdvancedNPCNameplate()
	{
		if (!proxyHUDComponent.isPlayer && proxyHUDComponent.npcDisplayNameProvider != null)
		{
			proxyHUDComponent.GetComponents();
			if (advancedNameplateOverideDistance > 0f)
			{
				dynamicElementsContainer.SetActive(true);
				instantiatedAdvancedNPCNameplate = NGUITools.AddChild(dynamicElementsContainer, advancedNPCNameplatePrefab);
			}
			else
			{
				distanceElementsContainer.SetActive(true);
				instantiatedAdvancedNPCNameplate = NGUITools.AddChild(distanceElementsContainer, advancedNPCNameplatePrefab);
			}
			instantiatedAdvancedNPCNameplateComponent = instantiatedAdvancedNPCNameplate.GetComponent<TUUIAdvancedNPCNameplate>();
			instantiatedAdvancedNPCNameplateComponent.gameObject.transform.localPosition = new Vector2(0f, 0f);
			NPCDisplayName npcDisplayNameProvider = proxyHUDComponent.npcDisplayNameProvider;
			if (npcDisplayNameProvider)
			{
				instantiatedAdvancedNPCNameplateComponent.proxyName = TextManager.Text(npcDisplayNameProvider.displayName);
			}
			instantiatedAdvancedNPCNameplateComponent.proxyHudObject = proxyHUDComponent.gameObject;
			instantiatedAdvancedNPCNameplateComponent.proxyInstanceObject = this;
		}
	}

	/// <summary>
	/// Created for friendly objects only and placed in the long-distance container. While this
	/// indicator's ReturnState is true, SetDistance forces inRange to false.
	/// </summary>
	private void InstantiateNeedHealIndicator()
	{
		Faction proxyFaction = proxyHUDComponent.proxyFaction;
		if (proxyFaction != IGameUI.GetFactionClient(null))
		{
			return;
		}
		instantiatedNeedHealIndicator = NGUITools.AddChild(longDistanceElementsContainer, needHealIndicatorPrefab);
		instantiatedNeedHealIndicatorComponent = instantiatedNeedHealIndicator.GetComponent<TUUINeedHealIndicator>();
		instantiatedNeedHealIndicatorComponent.gameObject.transform.localPosition = new Vector2(0f, needHealYPos);
		instantiatedNeedHealIndicatorComponent.proxyHUDInstance = this;
	}

	/// <summary>
	/// Created for enemies only. Both a PlayerControlProxy and an NPCClient are looked up on the
	/// tracked object, and either may come back null depending on what the object is.
	/// </summary>
	private void InstantiateTargetThreatLevel()
	{
		Faction proxyFaction = proxyHUDComponent.proxyFaction;
		if (proxyFaction == IGameUI.GetFactionClient(null))
		{
			return;
		}
		instantiatedTargetThreatLevel = NGUITools.AddChild(losElementsContainer, targetThreatPrefab);
		instantiatedTargetThreatLevel.gameObject.transform.localPosition = new Vector3(0f, healthShieldBarYPos, 40f);
		instantiatedTargetThreatLevelComponent = instantiatedTargetThreatLevel.GetComponent<TUUITargetThreatLevel>();
		instantiatedTargetThreatLevelComponent.playerControlClient = proxyHUDComponent.GetComponent<PlayerControlProxy>();
		instantiatedTargetThreatLevelComponent.npcClient = proxyHUDComponent.GetComponent<NPCClient>();
	}

	/// <summary>
	/// Created with no faction filter, in the long-distance container.
	/// </summary>
	private void InstantiateExpNotification()
	{
		instantiatedExpNotification = NGUITools.AddChild(longDistanceElementsContainer, ExpNotificationPrefab);
		instantiatedExpNotification.gameObject.transform.localPosition = new Vector2(expNotificationXPos, expNotificationYPos);
		InstantiatedExpNotificationComponent = instantiatedExpNotification.GetComponent<TUUIExpNotifiction>();
	}

	/// <summary>
	/// Created for friendly objects only.
	/// </summary>
	private void InstantiateDeathMarker()
	{
		Faction proxyFaction = proxyHUDComponent.proxyFaction;
		if (proxyFaction != IGameUI.GetFactionClient(null))
		{
			return;
		}
		instantiatedDeathMarker = NGUITools.AddChild(longDistanceElementsContainer, deathMarkerPrefab);
		instantiatedDeathMarker.gameObject.transform.localPosition = new Vector2(deathMarkerXPos, deathMarkerYPos);
		InstantiatedDeathMarkerComponent = instantiatedDeathMarker.GetComponent<TUUIDeathMarker>();
		InstantiatedDeathMarkerComponent.proxyHUDInstance = this;
	}

	/// <summary>
	/// Created for enemies only, under the LOS container.
	/// </summary>
	private void InstantiateGroupLeaderTargetMarking()
	{
		Faction proxyFaction = proxyHUDComponent.proxyFaction;
		if (proxyFaction == IGameUI.GetFactionClient(null))
		{
			return;
		}
		instantiatedGroupLeaderTargetMarking = NGUITools.AddChild(losElementsContainer, groupLeaderTargetMarkingPrefab);
		instantiatedGroupLeaderTargetMarking.gameObject.transform.localPosition = new Vector2(groupLeaderTargetMarkerXPos, groupLeaderTargerMarkerYpos);
		InstantiatedGroupLeaderTargetMarkingComponent = instantiatedGroupLeaderTargetMarking.GetComponent<TUUIGroupLeaderTargetMarking>();
		InstantiatedGroupLeaderTargetMarkingComponent.proxyHUDInstance = this;
	}

	private void InstantiateLootCollectedNotification()
	{
		instantiatedLootCollectedNotification = NGUITools.AddChild(longDistanceElementsContainer, lootCollectedNotificationPrefab);
		// Reuses the group leader marker coordinates for its position.
		instantiatedLootCollectedNotification.gameObject.transform.localPosition = new Vector2(groupLeaderTargetMarkerXPos, groupLeaderTargerMarkerYpos);
		instantiatedLootCollectedNotificationComponent = instantiatedLootCollectedNotification.GetComponent<TUUILootCollectNotification>();
	}

	/// <summary>
	/// Placed under the LOS container, so it only shows while the object is within LOS range,
	/// visible and in front.
	/// </summary>
	private void InstantiateBuildNotification()
	{
		instantiatedBuildNotification = NGUITools.AddChild(losElementsContainer, buildNotificationPrefab);
		instantiatedBuildNotification.gameObject.transform.localPosition = new Vector2(0f, buildNotificationYPos);
		instantiatedBuildNotificationComponent = instantiatedBuildNotification.GetComponent<UILabel>();
		instantiatedBuildNotificationComponent.fontSize = 40;
	}

	/// <summary>
	/// The order matters: playerControl must be set before InstantiateHealthShieldBar reads it, and
	/// startMaxLOSDrawDistance must be captured before LateUpdate starts overwriting
	/// maxLOSDrawDistance.
	/// </summary>
	private void Start()
	{
		if (PlayerControlClient.localPlayer != null)
		{
			playerControl = PlayerControlClient.localPlayer.GetComponent<PlayerControlClient>();
		}
		else
		{
			playerControl = null;
		}
		showNameplate = proxyHUDComponent.showNameplate;
		showHealthShieldBar = proxyHUDComponent.showHealthShieldBar;
		showHealthBar = proxyHUDComponent.showHealthBar;
		showHitmarks = proxyHUDComponent.showHitmarks;
		showNeedHealIndicator = proxyHUDComponent.showNeedHealIndicator;
		showTargetThreatLevel = proxyHUDComponent.showTargetThreat;
		showExpNotification = proxyHUDComponent.showExpNotification;
		showDeathMarker = proxyHUDComponent.showDeathMarker;
		showGroupLeaderTargetMarking = proxyHUDComponent.showGroupLeaderTargetMarking;
		showLootCollectedNotification = proxyHUDComponent.showLootCollectedNotification;
		showAdvancedNPCNameplate = proxyHUDComponent.showAdvancedNPCNameplate;
		startMaxLOSDrawDistance = maxLOSDrawDistance;
		advancedNameplateOverideDistance = proxyHUDComponent.advancedNPCNameplateOverideDistance;
		showBuildNotification = proxyHUDComponent.showBuildNotification;
		if (showNameplate)
		{
			InstantiateNameplate();
		}
		if (showAdvancedNPCNameplate)
		{
			InstantiateAdvancedNPCNameplate();
		}
		if (showHealthShieldBar)
		{
			InstantiateHealthShieldBar();
		}
		if (showHealthBar)
		{
			InstantiateHealthBar();
		}
		if (showHitmarks)
		{
			InstantiateHitmarks();
		}
		if (showNeedHealIndicator)
		{
			InstantiateNeedHealIndicator();
		}
		if (showTargetThreatLevel)
		{
			InstantiateTargetThreatLevel();
		}
		if (showExpNotification)
		{
			InstantiateExpNotification();
		}
		if (showDeathMarker)
		{
			InstantiateDeathMarker();
		}
		if (showGroupLeaderTargetMarking)
		{
			InstantiateGroupLeaderTargetMarking();
		}
		if (showLootCollectedNotification)
		{
			InstantiateLootCollectedNotification();
		}
		if (showBuildNotification)
		{
			InstantiateBuildNotification();
		}
	}

	/// <summary>
	/// Does nothing while the container is already active. Otherwise it activates the container and
	/// plays the fade forward. It also clears any pending finish callback, so a fade-out still in
	/// progress cannot deactivate the container after it is shown again.
	/// </summary>
	private void EnableLongDistanceElements()
	{
		if (!longDistanceElementsContainer.activeSelf)
		{
			longDistanceElementsContainer.SetActive(true);
			longDistanceElementsTween.eventReceiver = null;
			longDistanceElementsTween.callWhenFinished = null;
			longDistanceElementsTween.delay = 0f;
			longDistanceElementsTween.Play(true);
			TweenAlpha[] componentsInChildren = longDistanceElementsContainer.GetComponentsInChildren<TweenAlpha>();
			TweenAlpha[] childTweens = componentsInChildren;
			foreach (TweenAlpha tweenAlpha in childTweens)
			{
				tweenAlpha.Play(true);
			}
		}
	}

	private void EnableLongDistanceIgnoreCloakElements()
	{
		if (!longDistanceIgnoreCloakContainer.activeSelf)
		{
			longDistanceIgnoreCloakContainer.SetActive(true);
			longDistanceIgnoreCloakTween.eventReceiver = null;
			longDistanceIgnoreCloakTween.callWhenFinished = null;
			longDistanceIgnoreCloakTween.delay = 0f;
			longDistanceIgnoreCloakTween.Play(true);
			TweenAlpha[] componentsInChildren = longDistanceIgnoreCloakContainer.GetComponentsInChildren<TweenAlpha>();
			TweenAlpha[] childTweens = componentsInChildren;
			foreach (TweenAlpha tweenAlpha in childTweens)
			{
				tweenAlpha.Play(true);
			}
		}
	}

	/// <summary>
	/// The container stays active while it fades out. When the tween finishes, it calls
	/// SetLongDistanceElementsInactive by name on this object. Until that callback runs, activeSelf
	/// stays true, so every frame of the fade calls this method again.
	/// </summary>
	private void DisableLongDistanceElements()
	{
		if (longDistanceElementsContainer.activeSelf)
		{
			longDistanceElementsTween.eventReceiver = base.gameObject;
			// The callback is looked up by this string, so renaming the target method would leave
			// the container active but invisible.
			longDistanceElementsTween.callWhenFinished = "SetLongDistanceElementsInactive";
			longDistanceElementsTween.delay = 0f;
			longDistanceElementsTween.Play(false);
			TweenAlpha[] componentsInChildren = longDistanceElementsContainer.GetComponentsInChildren<TweenAlpha>();
			TweenAlpha[] childTweens = componentsInChildren;
			foreach (TweenAlpha tweenAlpha in childTweens)
			{
				tweenAlpha.Play(false);
			}
		}
	}

	private void DisableLongDistanceIgnoreCloakElements()
	{
		if (longDistanceIgnoreCloakContainer.activeSelf)
		{
			longDistanceIgnoreCloakTween.eventReceiver = base.gameObject;
			longDistanceIgnoreCloakTween.callWhenFinished = "SetLongDistanceIgnoreCloakInactive";
			longDistanceIgnoreCloakTween.delay = 0f;
			longDistanceIgnoreCloakTween.Play(false);
			TweenAlpha[] componentsInChildren = longDistanceIgnoreCloakContainer.GetComponentsInChildren<TweenAlpha>();
			TweenAlpha[] childTweens = componentsInChildren;
			foreach (TweenAlpha tweenAlpha in childTweens)
			{
				tweenAlpha.Play(false);
			}
		}
	}

	/// <summary>
	/// Called only as a tween finish callback, by name.
	/// </summary>
	private void SetLongDistanceElementsInactive()
	{
		longDistanceElementsContainer.SetActive(false);
	}

	private void SetLongDistanceIgnoreCloakInactive()
	{
		longDistanceIgnoreCloakContainer.SetActive(false);
	}

	/// <summary>
	/// Same show pattern as the long-distance container: guarded by activeSelf, with the finish
	/// callback cleared before fading in.
	/// </summary>
	private void EnableDistanceElements()
	{
		if (distanceElementsContainer.activeSelf)
		{
			return;
		}
		distanceElementsContainer.SetActive(true);
		distanceElementsTween.eventReceiver = null;
		distanceElementsTween.callWhenFinished = null;
		distanceElementsTween.delay = 0f;
		distanceElementsTween.Play(true);
		TweenAlpha[] componentsInChildren = distanceElementsContainer.GetComponentsInChildren<TweenAlpha>();
		TweenAlpha[] childTweens = componentsInChildren;
		foreach (TweenAlpha tweenAlpha in childTweens)
		{
			tweenAlpha.Play(true);
		}
	}

	/// <summary>
	/// Fades out, then deactivates the container through SetDistanceElementsInactive.
	/// </summary>
	private void DisableDistanceElements()
	{
		if (!distanceElementsContainer.activeSelf)
		{
			return;
		}
		distanceElementsTween.eventReceiver = base.gameObject;
		distanceElementsTween.callWhenFinished = "SetDistanceElementsInactive";
		distanceElementsTween.delay = 0f;
		distanceElementsTween.Play(false);
		TweenAlpha[] componentsInChildren = distanceElementsContainer.GetComponentsInChildren<TweenAlpha>();
		TweenAlpha[] childTweens = componentsInChildren;
		foreach (TweenAlpha tweenAlpha in childTweens)
		{
			tweenAlpha.Play(false);
		}
	}

	private void SetDistanceElementsInactive()
	{
		distanceElementsContainer.SetActive(false);
	}

	/// <summary>
	/// Has no tween, so the dynamic container appears at once. Nothing in LateUpdate deactivates
	/// it; the advanced NPC nameplate's own tweens are used instead.
	/// </summary>
	private void EnableDynamicElements()
	{
		if (dynamicElementsContainer.activeSelf)
		{
			return;
		}
		dynamicElementsContainer.SetActive(true);
	}

	public void SetDynamicElementsInactive()
	{
		dynamicElementsContainer.SetActive(false);
	}

	private void EnableTargetElements()
	{
		if (targetElementsContainer.activeSelf)
		{
			return;
		}
		targetElementsContainer.SetActive(true);
		targetElementsTween.eventReceiver = null;
		targetElementsTween.callWhenFinished = null;
		targetElementsTween.delay = 0f;
		targetElementsTween.Play(true);
		TweenAlpha[] componentsInChildren = targetElementsContainer.GetComponentsInChildren<TweenAlpha>();
		TweenAlpha[] childTweens = componentsInChildren;
		foreach (TweenAlpha tweenAlpha in childTweens)
		{
			tweenAlpha.Play(true);
		}
	}

	/// <summary>
	/// Unlike the long-distance and distance containers, this also zeroes each child's delay so
	/// that all children start fading out on the same frame.
	/// </summary>
	private void DisableTargetElements()
	{
		if (!targetElementsContainer.activeSelf)
		{
			return;
		}
		targetElementsTween.eventReceiver = base.gameObject;
		targetElementsTween.callWhenFinished = "SetTargetElementsInactive";
		targetElementsTween.delay = 0f;
		targetElementsTween.Play(false);
		TweenAlpha[] componentsInChildren = targetElementsContainer.GetComponentsInChildren<TweenAlpha>();
		TweenAlpha[] childTweens = componentsInChildren;
		foreach (TweenAlpha tweenAlpha in childTweens)
		{
			tweenAlpha.delay = 0f;
			tweenAlpha.Play(false);
		}
	}

	private void SetTargetElementsInactive()
	{
		targetElementsContainer.SetActive(false);
	}

	private void EnableLOSElements()
	{
		if (losElementsContainer.activeSelf)
		{
			return;
		}
		losElementsContainer.SetActive(true);
		losElementsTween.eventReceiver = null;
		losElementsTween.callWhenFinished = null;
		losElementsTween.delay = 0f;
		losElementsTween.Play(true);
		TweenAlpha[] componentsInChildren = losElementsContainer.GetComponentsInChildren<TweenAlpha>();
		TweenAlpha[] childTweens = componentsInChildren;
		foreach (TweenAlpha tweenAlpha in childTweens)
		{
			tweenAlpha.Play(true);
		}
	}

	/// <summary>
	/// Also zeroes each child's delay before fading out. The container is deactivated through
	/// SetLOSElementsInactive once the fade ends.
	/// </summary>
	private void DisableLOSElements()
	{
		if (!losElementsContainer.activeSelf)
		{
			return;
		}
		losElementsTween.eventReceiver = base.gameObject;
		losElementsTween.callWhenFinished = "SetLOSElementsInactive";
		losElementsTween.delay = 0f;
		losElementsTween.Play(false);
		TweenAlpha[] componentsInChildren = losElementsContainer.GetComponentsInChildren<TweenAlpha>();
		TweenAlpha[] childTweens = componentsInChildren;
		foreach (TweenAlpha tweenAlpha in childTweens)
		{
			tweenAlpha.delay = 0f;
			tweenAlpha.Play(false);
		}
	}

	private void SetLOSElementsInactive()
	{
		losElementsContainer.SetActive(false);
	}

	/// <summary>
	/// viewportDepth is the camera-space z from WorldToViewportPoint, which is positive only for
	/// points in front of the camera. For example, with maxDrawDistance 100 and a distance of 80,
	/// inRange is true unless the need-heal indicator reports an active state.
	/// </summary>
	private float SetDistance(Vector3 targetPosition, float viewportDepth)
	{
		Vector3 origin;
		if (localPlayer)
		{
			origin = localPlayer.transform.position;
		}
		else
		{
			origin = Camera.main.transform.position;
		}
		inFront = (viewportDepth > 0f);
		distance = Vector3.Distance(origin, targetPosition);
		inRange = distance <= maxDrawDistance;
		inDynamicRange = distance <= advancedNameplateOverideDistance;
		if (instantiatedNeedHealIndicatorComponent && instantiatedNeedHealIndicatorComponent.ReturnState())
		{
			inRange = false;
		}
		inLongRange = distance <= maxLongDrawDistance;
		inLOSRange = distance <= maxLOSDrawDistance;
		return distance;
	}

	/// <summary>
	/// Hides the LOS elements beyond LOS range. Otherwise it decides line of sight and shows the
	/// elements only when the object is both in sight and in front of the camera.
	/// </summary>
	private void UpdateLOSElements(Vector3 targetPosition)
	{
		if (!inLOSRange)
		{
			DisableLOSElements();
			return;
		}
		bool isInLineOfSight = false;
		// With a local player, line of sight comes from the minimap entry whose GameObject matches
		// the tracked object. If playerControl is not cached yet, it is fetched here and line of
		// sight stays false for this frame.
		if (localPlayer)
		{
			if (playerControl != null)
			{
				List<PlayerControl.MiniMapData> miniMapData = playerControl.GetMiniMapData();
				foreach (PlayerControl.MiniMapData item in miniMapData)
				{
					if (item.m_GameObject == proxyHUDComponent.gameObject && item.m_InLineOfSight)
					{
						isInLineOfSight = item.m_InLineOfSight;
					}
				}
			}
			else
			{
				playerControl = localPlayer.GetComponent<PlayerControlClient>();
			}
		}
		else if (proxyHUDManager.multiPointRaycastComponent)
		{
			Vector3 hitPoint = Vector3.zero;
			isInLineOfSight = proxyHUDManager.multiPointRaycastComponent.DoRayCastCheck(proxyHUDComponent.gameObject, Camera.main.transform.position, Faction.UNKNOWN, maxLOSDrawDistance, out hitPoint, MultiPointRaycast.TargetInfo.RaycastSource.Other, false);
		}
		inLOS = isInLineOfSight;
		if (inLOS)
		{
			if (!inFront)
			{
				DisableLOSElements();
			}
			else
			{
				EnableLOSElements();
			}
		}
		else
		{
			DisableLOSElements();
		}
	}

	/// <summary>
	/// Runs after movement so the anchor follows the object's final position for the frame. It
	/// tracks the object, refreshes the range and LOS flags, then sets the dynamic, long-distance,
	/// distance and target containers in turn.
	/// </summary>
	private void LateUpdate()
	{
		if (Camera.main == null)
		{
			return;
		}
		// When the tracked object is destroyed, this instance asks the manager to remove it and
		// skips the rest of the frame.
		if (!proxyHUDComponent || !proxyHUDComponent.gameObject)
		{
			proxyHUDManager.RemoveProxyHUDInstance(this);
			return;
		}
		// A cloaked object hides four containers but leaves the ignore-cloak container (hitmarks)
		// and the dynamic container as they are.
		if (proxyHUDComponent.isCloaked)
		{
			DisableDistanceElements();
			DisableLongDistanceElements();
			DisableLOSElements();
			DisableTargetElements();
			return;
		}
		if (!weaponControlClient)
		{
			weaponControlClient = IGameUI.GetWeaponControlComponent();
		}
		if (!localPlayer)
		{
			localPlayer = PlayerControlClient.localPlayer;
		}
		// For example, a weapon targeting range of 150 with a start distance of 100 gives 150,
		// while a range of 60 gives 100. Without targeting data, the start value is restored.
		if (weaponControlClient != null && weaponControlClient.m_CurrentWeaponData && weaponControlClient.m_CurrentWeaponData.m_TargetingData != null)
		{
			maxLOSDrawDistance = Mathf.Max(weaponControlClient.m_CurrentWeaponData.m_TargetingData.m_TargetingRange, startMaxLOSDrawDistance);
		}
		else
		{
			maxLOSDrawDistance = startMaxLOSDrawDistance;
		}
		Vector3 position = proxyHUDComponent.gameObject.transform.position;
		position.y += proxyHUDComponent.GetHeightOffset();
		// The point is first raised by the object's height offset, then projected to the viewport
		// and mapped back into UI world space, so the widgets sit above the object on screen.
		Vector3 viewportPoint = Camera.main.WorldToViewportPoint(position);
		Vector3 uiWorldPoint = proxyHUDManager.UiCamera.ViewportToWorldPoint(viewportPoint);
		// Must run before UpdateLOSElements and the branches below, because they all read the
		// flags it sets.
		SetDistance(position, viewportPoint.z);
		UpdateLOSElements(position);
		base.transform.position = new Vector3(uiWorldPoint.x, uiWorldPoint.y + 0.02f, 0f);
		// Outside dynamic range or behind the camera, the advanced nameplate fades out while in
		// sight and has its tween disabled otherwise. Inside the range, the dynamic container is
		// shown and the nameplate fades in.
		if (!inDynamicRange || !inFront)
		{
			if (instantiatedAdvancedNPCNameplateComponent)
			{
				if (inLOS)
				{
					instantiatedAdvancedNPCNameplateComponent.PlayTweens(false);
				}
				else
				{
					instantiatedAdvancedNPCNameplateComponent.DisableTween();
				}
			}
		}
		else
		{
			EnableDynamicElements();
			if (instantiatedAdvancedNPCNameplateComponent)
			{
				instantiatedAdvancedNPCNameplateComponent.PlayTweens(true);
			}
		}
		if (!inLongRange)
		{
			DisableLongDistanceElements();
			DisableLongDistanceIgnoreCloakElements();
		}
		else if (!inFront)
		{
			DisableLongDistanceElements();
			DisableLongDistanceIgnoreCloakElements();
		}
		else
		{
			EnableLongDistanceElements();
			EnableLongDistanceIgnoreCloakElements();
		}
		// Out of range or behind the camera, both near containers are hidden. Otherwise the
		// nameplate container follows the showNameplate flag, and the target container is shown
		// only when the health checks below pass.
		if (!inRange || !inFront)
		{
			DisableTargetElements();
			DisableDistanceElements();
		}
		else
		{
			HealthComponent component = proxyHUDComponent.healthComponent;
			// An object with no health component still shows its distance elements but never its
			// target elements.
			if (!component)
			{
				EnableDistanceElements();
				DisableTargetElements();
				return;
			}
			// A dead object hides both near containers, even when it is the current target.
			if (component.m_Health <= 0f)
			{
				DisableDistanceElements();
				DisableTargetElements();
				return;
			}
			showNameplate = proxyHUDComponent.showNameplate;
			if (!showNameplate)
			{
				DisableDistanceElements();
			}
			else
			{
				EnableDistanceElements();
			}
			TargetCandidate currentUITargetInfo = proxyHUDManager.currentUITargetInfo;
			if (currentUITargetInfo == null)
			{
				DisableTargetElements();
				return;
			}
			GameObject proxyGameObject = currentUITargetInfo.m_Object;
			if (!proxyGameObject)
			{
				DisableTargetElements();
				return;
			}
			HealthComponent parentHealthComponent = currentUITargetInfo.m_ParentHealthComponent;
			if (!parentHealthComponent)
			{
				DisableTargetElements();
				return;
			}
			// Target elements appear only on the instance whose health component is the parent
			// health component of the manager's current UI target, so only one proxy shows them at
			// a time.
			if (component != parentHealthComponent)
			{
				DisableTargetElements();
				return;
			}
			EnableTargetElements();
		}
	}
}

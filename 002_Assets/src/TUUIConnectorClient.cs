/*
 * Connects the UI to the server in both directions. Awake builds a map from UI scene name to the
 * event handlers that scene needs, and registers for scene-visibility events. OnSceneVisible adds
 * a scene's handlers to EventDispatcher when the scene shows and removes them when it hides, and
 * OnDestroy removes them all. Most handlers turn a UI event into a server RPC on the network view
 * or into a call on the UserTransferClient of the same object. The [RPC] methods go the other way:
 * they store values the server sends for the getters to return, or re-dispatch them as UI events.
 */
using System;
using System.Collections.Generic;
using Logging;
using UnityEngine;
using Assets.Scripts.Game.Events.Systems;

public class TUUIConnectorClient : uLink.MonoBehaviour
{
	/// <summary>
	/// Pairs an event type with its wrapped callback, so the same delegate instance is passed to
	/// both add and remove.
	/// </summary>
	private struct TUIEventStruct
	{
		public Type type;

		public EventDispatcher.InternalEventDelegate callback;

		public TUIEventStruct(Type srcType, EventDispatcher.InternalEventDelegate srcCallback)
		{
			this.type = srcType;
			this.callback = srcCallback;
		}
	}

	private delegate void UIEventDelegate(TUUIEvent e);

	private delegate void UIEventDelegate<T>(T e);

	/// <summary>
	/// Keys must match the sceneName carried by the visibility event exactly, or that scene gets no
	/// handlers.
	/// </summary>
	private Dictionary<string, List<TUIEventStruct>> m_SceneDelegates;

	/// <summary>
	/// Zero until the EndOfGameEnergonAwarded RPC arrives; each later RPC overwrites it.
	/// </summary>
	private float endOfGameEnergonAwarded;

	/// <summary>
	/// Filled by RetrivedLevelActionData; nothing in this class clears it.
	/// </summary>
	private List<UIFanfareScreenV3.levelAction> levelActionsList = new List<UIFanfareScreenV3.levelAction>();

	public bool tierProgressionShown;

	/// <summary>
	/// Set only by the SetBlockedFromGameMode RPC and read through BlockedFromPlay.
	/// </summary>
	private bool m_BlockedFromPlay;

	/// <summary>
	/// Returns the stored list itself, not a copy, so callers see entries that arrive later.
	/// </summary>
	public List<UIFanfareScreenV3.levelAction> GetLevelActionList()
	{
		return this.levelActionsList;
	}

	public float GetEndOfGameEnergonAward()
	{
		return this.endOfGameEnergonAwarded;
	}

	/// <summary>
	/// Wraps a typed handler so it fits the shared TUUIEvent delegate; the cast throws if EventDispatcher delivers
	/// a different event type.
	/// </summary>
	private TUIEventStruct CreateEventStruct<T>(UIEventDelegate<T> callback) where T : TUUIEvent
	{
		// Each call builds a new closure, so a handler listed under several scenes gets a separate
		// delegate for each scene entry.
		return new TUIEventStruct(typeof(T), (TUUIEvent e) => {
			callback((T)(object)e);
			return;
		});				
	}
	
	private void Awake()
	{
		// The map is built before the visibility listener is added below, because OnSceneVisible
		// reads it. For example, when "UIWaitingForPlayers" shows, only the ChangeMapRequest
		// wrapper is added.
		this.m_SceneDelegates = new Dictionary<string, List<TUIEventStruct>>
		{
			{
				"UIGarage",
				new List<TUIEventStruct> { this.CreateEventStruct<ChangeMapRequest>(ChangeMapRequest), this.CreateEventStruct<UILocalUserBotDeployMessage>(DeployBot), this.CreateEventStruct<StartOrResumeTutorialRequest>(StartOrResumeTutorialRequest), this.CreateEventStruct<UseItemEvent>(UseItem), this.CreateEventStruct<AcknowledgeRefundEvent>(AcknowledgeRefund) }
			},
			{
				"UIOptionsMenu",
				new List<TUIEventStruct> { this.CreateEventStruct<ChangeMapRequest>(ChangeMapRequest), this.CreateEventStruct<UILocalUserBotDeployMessage>(DeployBot) }
			},
			{
				"UIOptions",
				new List<TUIEventStruct> { this.CreateEventStruct<ChangeMapRequest>(ChangeMapRequest), this.CreateEventStruct<UILocalUserBotDeployMessage>(DeployBot) }
			},
			{
				"UIWaitingForPlayers",
				new List<TUIEventStruct> { this.CreateEventStruct<ChangeMapRequest>(ChangeMapRequest) }
			},
			{
				"UIMapSelection",
				new List<TUIEventStruct> { this.CreateEventStruct<ChangeMapRequestDirect>(ChangeMapRequestDirect), this.CreateEventStruct<UILocalUserBotDeployMessage>(DeployBot) }
			},
			{
				"UIGroundBridge",
				new List<TUIEventStruct> { this.CreateEventStruct<ChangeMapRequest>(ChangeMapRequest) }
			},
			{
				"UIResultScreen",
				new List<TUIEventStruct> { this.CreateEventStruct<ChangeMapRequest>(ChangeMapRequest) }
			},
			{
				"UIFanfareScreenV3",
				new List<TUIEventStruct> { this.CreateEventStruct<ChangeMapRequest>(ChangeMapRequest) }
			},
			{
				"UIGroupManagement",
				new List<TUIEventStruct> { this.CreateEventStruct<ChangeMapRequest>(ChangeMapRequest) }
			},
			{
				"UILoadout",
				new List<TUIEventStruct> { this.CreateEventStruct<EquipItemEvent>(EquipItem), this.CreateEventStruct<UnequipItemEvent>(UnequipItem), this.CreateEventStruct<EquipPowerCoreEvent>(EquipPowerCore) }
			},
			{
				"UIInventoryPopup",
				new List<TUIEventStruct> { this.CreateEventStruct<EquipItemEvent>(EquipItem), this.CreateEventStruct<UnequipItemEvent>(UnequipItem) }
			},
			{
				"UIRecomendationWindow",
				new List<TUIEventStruct> { this.CreateEventStruct<EquipItemEvent>(EquipItem), this.CreateEventStruct<UnequipItemEvent>(UnequipItem) }
			},
			{
				"UIPowerCorePopup",
				new List<TUIEventStruct> { this.CreateEventStruct<EquipPowerCoreEvent>(EquipPowerCore), this.CreateEventStruct<UnequipPowerCoreEvent>(UnEquipPowerCore) }
			},
			{
				"UITuning",
				new List<TUIEventStruct> { this.CreateEventStruct<UnequipItemEvent>(UnequipItem), this.CreateEventStruct<UnequipPowerCoreEvent>(UnEquipPowerCore) }
			},
			{
				"UISkins",
				new List<TUIEventStruct> { this.CreateEventStruct<EquipItemEvent>(EquipItem), this.CreateEventStruct<UnequipItemEvent>(UnequipItem), this.CreateEventStruct<GiveFreeTintItemEvent>(GiveFreeTintItem) }
			},
			{
				"UIRepairBay",
				new List<TUIEventStruct> { this.CreateEventStruct<UseItemEvent>(UseItem) }
			},
			{
				"UIStatus",
				new List<TUIEventStruct> { this.CreateEventStruct<UseItemEvent>(UseItem) }
			},
			{
				"UIHangar",
				new List<TUIEventStruct>
				{
					this.CreateEventStruct<UIHangar.TUUIEvent_HangarOpened>(OnHangarOpenedEvent),
					this.CreateEventStruct<UIHangar.TUUIEvent_HangarClosed>(OnHangarClosedEvent)
				}
			},
			{
				"UIDeathScreen",
				new List<TUIEventStruct> { this.CreateEventStruct<UseItemEvent>(UseItem), this.CreateEventStruct<UILocalUserBotDeployMessage>(DeployBot), this.CreateEventStruct<RespawnNowEvent>(RespawnNow) }
			},
			{
				"UIPlayerWaiting",
				new List<TUIEventStruct> { this.CreateEventStruct<LockInRequestEvent>(LockInRequest), this.CreateEventStruct<ChangeMapRequest>(ChangeMapRequest) }
			}
		};
		// Passes this component as the listener's owner.
		EventDispatcher.instance.AddEventListener<TUUIRoot.TUUIEvent_SceneVisible>(this, this.OnSceneVisible);
	}

	private void OnSceneVisible(TUUIRoot.TUUIEvent_SceneVisible evt)
	{
		// An unknown scene name or a null list skips the listener changes, but the code still goes
		// on to the logging check.
		if (this.m_SceneDelegates.TryGetValue(evt.sceneName, out var value) && value != null)
		{
			EventDispatcher instance = EventDispatcher.instance;
			// Each show adds listeners and each hide removes the same delegate instances; because
			// two scenes share an event type, hiding one may remove a handler the other still
			// needs, depending on how EventDispatcher matches listeners.
			if (evt.bVisible)
			{
				foreach (TUIEventStruct item in value)
				{
					// Adding passes this as owner, while removal passes only the type and
					// callback, so the wrapper instance is what pairs the two calls.
					instance.AddEventListener(this, item.type, item.callback);
				}
			}
			else
			{
				foreach (TUIEventStruct item2 in value)
				{
					instance.RemoveEventListener(item2.type, item2.callback);
				}
			}
		}
		// Only layers above the HUD layers are logged.
		if (evt.layer > TUUILayer.HUD3 && evt.layer <= TUUILayer.Loading)
		{
			Logging.Logger.Info(UILog.INTERNAL, new object[1]
			{
				"OnSceneShown " + evt.sceneName + " " + evt.bVisible
			});
		}
	}

	private void OnDestroy()
	{
		// Removes the visibility listener, then every scene's wrappers whether or not that scene
		// is showing, since the component keeps no record of which lists were added.
		EventDispatcher.instance.RemoveEventListener<TUUIRoot.TUUIEvent_SceneVisible>(this.OnSceneVisible);
		EventDispatcher instance = EventDispatcher.instance;
		foreach (List<TUIEventStruct> value in this.m_SceneDelegates.Values)
		{
			if (value == null)
			{
				continue;
			}
			foreach (TUIEventStruct item in value)
			{
				instance.RemoveEventListener(item.type, item.callback);
			}
		}
	}

	private void DeployBot(UILocalUserBotDeployMessage request)
	{
		// In the Hangar game mode it logs an error and returns, so no RPC is sent and no deploy
		// starts.
		IGameMode gameMode = GameModeManager.Get().GameMode;
		if (gameMode != null && gameMode.GameModeId == WelreLia.GameModeId.Hangar)
		{
			Logging.Logger.Error(UILog.COMPONENTS, new object[1]
			{
				"DeployBot called when GameModeId is Hangar, this is very bad and should not happen.  Use call stack to fix this."
			});
			return;
		}
		Logging.Logger.Info(UILog.COMPONENTS, new object[1]
		{
			"Received DeployBotRequest " + request.BotBuildName + " VehicleMode=" + request.VehicleMode
		});
		// The server request is sent first, then the local transfer component starts deploying
		// with the event's RespawnNow flag.
		base.networkView.RPC("DeployBotRequest", uLink.RPCMode.Server, (object)request.BotBuildName, (object)request.VehicleMode);
		base.GetComponent<UserTransferClient>().StartDeploying(request.RespawnNow);
	}

	public void ChangeMapRequest(ChangeMapRequest request)
	{
		Logging.Logger.Info(UILog.COMPONENTS, new object[1] { "Recieved ChangeMapRequest() event..." });
		// isDirectQueue false separates this path from ChangeMapRequestDirect, which differs only in
		// that flag.
		base.GetComponent<UserTransferClient>().ChangeMap(request.BotBuildName, request.VehicleMode, request.GameModeNames, request.UseMatchmaking, isDirectQueue: false);
	}

	private void ChangeMapRequestDirect(ChangeMapRequestDirect request)
	{
		Logging.Logger.Info(UILog.COMPONENTS, new object[1] { "Recieved ChangeMapRequestDirect() event..." });
		base.GetComponent<UserTransferClient>().ChangeMap(request.BotBuildName, request.VehicleMode, request.GameModeNames, request.UseMatchmaking, isDirectQueue: true);
	}

	/// <summary>
	/// Not listed in the scene map, so it runs when called directly; it uses Quickmatch with
	/// rulesets and a selection set instead of ChangeMap.
	/// </summary>
	public void QuickMatchRequest(QuickMatchData request)
	{
		Logging.Logger.Info(UILog.COMPONENTS, new object[1] { "Recieved QuickMatchRequest() event..." });
		base.GetComponent<UserTransferClient>().Quickmatch(request.BotBuildName, request.VehicleMode, request.GameModeRulesets, request.selectionSet);
	}

	private void StartOrResumeTutorialRequest(StartOrResumeTutorialRequest request)
	{
		Logging.Logger.Info(UILog.COMPONENTS, new object[1] { "Recieved StartOrResumeTutorialRequest() event..." });
		base.GetComponent<UserTransferClient>().StartOrResumeTutorial();
	}

	public void SendOffenceReport(string character, OffenceType offence, string notes)
	{
		// The character, offence type and notes go to the server in that order; the RPC name
		// string must match the server method.
		NetworkViewExtensions.VRPC(base.networkView, "SendOffenceReport", 0, uLink.RPCMode.Server, character, offence, notes);
	}

	private void EquipItem(EquipItemEvent request)
	{
		// Each equip and unequip handler passes the event's bot UID first, then the item UID or
		// slot number as the RPC needs.
		NetworkViewExtensions.VRPC(base.networkView, "EquipItemRPC", 0, uLink.RPCMode.Server, request.botUID, request.itemUID);
	}

	private void EquipPowerCore(EquipPowerCoreEvent request)
	{
		// Power cores also carry slotnum, which picks the slot on the bot.
		NetworkViewExtensions.VRPC(base.networkView, "EquipPowerCoreRPC", 0, uLink.RPCMode.Server, request.botUID, request.itemUID, request.slotnum);
	}

	private void UnEquipPowerCore(UnequipPowerCoreEvent request)
	{
		// Unequipping a power core sends the slot, not an item UID.
		NetworkViewExtensions.VRPC(base.networkView, "UnEquipPowerCoreRPC", 0, uLink.RPCMode.Server, request.botUID, request.slotnum);
	}

	private void UnequipItem(UnequipItemEvent request)
	{
		NetworkViewExtensions.VRPC(base.networkView, "UnequipItemRPC", 0, uLink.RPCMode.Server, request.botUID, request.itemUID);
	}

	private void UseItem(UseItemEvent request)
	{
		Debug.Log("UseItem " + request.botUID + " " + request.itemUID);
		// The count goes with the item, so one event can use more than one of it.
		NetworkViewExtensions.VRPC(base.networkView, "UseItemRPC", 0, uLink.RPCMode.Server, request.botUID, request.itemUID, request.count);
	}

	private void RespawnNow(RespawnNowEvent request)
	{
		Debug.Log("RespawnNow " + request.botUID);
		// Sends only the bot UID; the death screen registers this handler.
		NetworkViewExtensions.VRPC(base.networkView, "RespawnNowRPC", 0, uLink.RPCMode.Server, request.botUID);
	}

	private void AcknowledgeRefund(AcknowledgeRefundEvent request)
	{
		Debug.Log("AcknowledgeRefund " + request.RefundAmount);
		// Sends the refund amount back to the server.
		NetworkViewExtensions.VRPC(base.networkView, "AcknowledgeRefundRPC", 0, uLink.RPCMode.Server, request.RefundAmount);
	}

	private void GiveFreeTintItem(GiveFreeTintItemEvent request)
	{
		Debug.Log("GiveFreeTintItem " + request.itemUID);
		// Only the item UID is sent; the UISkins scene registers this handler.
		NetworkViewExtensions.VRPC(base.networkView, "GiveFreeTintItemRPC", 0, uLink.RPCMode.Server, request.itemUID);
	}

	/// <summary>
	/// Forwards the wallet balance to the interface as a EventDispatcher event.
	/// </summary>
	private void MTXWalletUpdate(MTXWalletIDType balanceMessage)
	{
		EventDispatcher.instance.DispatchEvent(new MTXWalletUpdateEvent(balanceMessage), true);
	}

	private void MTXPointOfSaleUpdate(string posJSON)
	{
		// The point-of-sale data stays a JSON string; it is not parsed here.
		EventDispatcher.instance.DispatchEvent(new MTXPointOfSaleUpdateEvent(posJSON), true);
	}

	private void OnHangarOpenedEvent(UIHangar.TUUIEvent_HangarOpened evt)
	{
		// SendMessageUpwards calls OnHangarOpened on this object and its ancestors, and
		// DontRequireReceiver keeps it silent when no script handles the message.
		base.SendMessageUpwards("OnHangarOpened", SendMessageOptions.DontRequireReceiver);
	}

	private void OnHangarClosedEvent(UIHangar.TUUIEvent_HangarClosed evt)
	{
		// Same as opening, with the OnHangarClosed message.
		base.SendMessageUpwards("OnHangarClosed", SendMessageOptions.DontRequireReceiver);
	}

	public void SetViewedTierCompleteScreen()
	{
		// Sends no arguments; the server records that the tier-complete screen was seen.
		NetworkViewExtensions.VRPC(base.networkView, "SetViewedTierCompleteScreen", 0, uLink.RPCMode.Server, new object[0]);
	}

	public void SetViewedHonourReducedScreen()
	{
		NetworkViewExtensions.VRPC(base.networkView, "SetViewedHonourReducedScreen", 0, uLink.RPCMode.Server, new object[0]);
	}

	public void LockInRequest(LockInRequestEvent request)
	{
		// The event's fields are not sent; only the request itself reaches the server.
		NetworkViewExtensions.VRPC(base.networkView, "LockInRequest", 0, uLink.RPCMode.Server, new object[0]);
	}

	public void RequestPublicMissionState()
	{
		// Sends this object's uLinkNetworkView viewID as the only argument.
		NetworkViewExtensions.VRPC(base.networkView, "SendPublicMissionState", 0, uLink.RPCMode.Server, base.gameObject.GetComponent<uLinkNetworkView>().viewID);
	}

	public void GoNowMatchmakingRequest()
	{
		// The next two calls differ only in the RPC name, go now versus abort.
		NetworkViewExtensions.VRPC(base.networkView, "GoNowStartingMatch", 0, uLink.RPCMode.Server, new object[0]);
	}

	public void AbortMatchmakingRequest()
	{
		NetworkViewExtensions.VRPC(base.networkView, "AbortStartingMatch", 0, uLink.RPCMode.Server, new object[0]);
	}

	/// <summary>
	/// Server-called methods follow from here on. The toast text is the kill reason's text, a
	/// space, then the XP-units text, shown with the award number.
	/// </summary>
	[RPC]
	private void SendDeathExpNotification(TextID killReasonID, int award)
	{
		GameObject gameObject = PlayerControlClient.localPlayer;
		// Casting a Unity object to bool is false when it is missing or destroyed, so without a
		// local player or HUD component nothing is shown.
		if ((bool)gameObject)
		{
			ProxyHUDComponent component = gameObject.GetComponent<ProxyHUDComponent>();
			if ((bool)component)
			{
				component.SendExpNotification(TextManager.Text(killReasonID) + " " + TextManager.Text(TextID.ToastScoreboardXPUnits), award, false);
			}
		}
	}

	[RPC]
	private void RetrivedLevelActionData(int actionStart, int actionEnd, int level, WelreLia.PowerCoreType type, int cost)
	{
		// Each RPC appends one action, so a repeated send adds a second entry.
		this.levelActionsList.Add(new UIFanfareScreenV3.levelAction(actionStart, actionEnd, level, type, cost));
	}

	[RPC]
	private void EndOfGameEnergonAwarded(float award)
	{
		this.endOfGameEnergonAwarded = award;
	}

	[RPC]
	private void GuestBotDeployDenied()
	{
		// A denied guest deploy sends the user back to the hangar UI.
		IGameUI.OpenHangar();
	}

	[RPC]
	private void SetBlockedFromGameMode(bool bBlocked)
	{
		this.m_BlockedFromPlay = bBlocked;
	}

	public bool BlockedFromPlay()
	{
		return this.m_BlockedFromPlay;
	}

	[RPC]
	private void OpposingPlayerJoinedGameMade(uLink.NetworkViewID viewID)
	{
		// Passes the joining player's view ID on to the UI, then logs it.
		IGameUI.WaitForPlayerOppopsingSideJoined(viewID);
		Logging.Logger.Info(GameLog.GAME, new object[1] { "OpposingPlayerJoinedGameMade - will be releasing you soon" });
	}

	[RPC]
	private void ReceivedTimeTillNextMission(float time)
	{
		// The server time goes into a UI event, dispatched with the true flag.
		TimeTillNextMissionEvent e = new TimeTillNextMissionEvent();
		e.time = time;
		EventDispatcher.instance.DispatchEvent(e, true);
	}

	[RPC]
	private void ReceivedStartNextMission(TextID missionDescriptionPilotId, TextID missionDescriptionCommanderId, int totalScore, float timeTillEndMission)
	{
		// Score and time are copied as they came; only the mission text depends on faction.
		StartNextMissionEvent e = new StartNextMissionEvent();
		e.totalScore = totalScore;
		e.timeTillEndMission = timeTillEndMission;
		// The first text is the first faction's (AUTOBOT, the order the factions take elsewhere);
		// every other faction gets the second.
		if (IGameUI.GetFactionClient(null) == Faction.AUTOBOT)
		{
			e.missionDescription = missionDescriptionPilotId;
		}
		else
		{
			e.missionDescription = missionDescriptionCommanderId;
		}
		EventDispatcher.instance.DispatchEvent(e, true);
	}
}

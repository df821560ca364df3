/*
 * Handles client-side matchmaking for the local user. Changes to the character's
 * targetMatchmakingType become Show or Hide calls on a MatchmakingPanel this class owns, and a
 * coroutine started in Awake updates that panel every 0.25 seconds. The same loop opens the
 * join-queue UI once, after the player has spawned and the social queue panel reports it is
 * loaded, if the ruleset allows competitive matchmaking. Server RPCs deliver wait times,
 * concurrency status, join transfers and request failures. Permission checks go through
 * ActionPermissionComponent, and the first blocking reason becomes a notification or popup.
 */
using Grouping;
using System.Collections;
using System.Text;
using Logging;
using UnityEngine;

public class UserMatchmakingComponentClient : uLink.MonoBehaviour
{
	/// <summary>
	/// Null until the server answers RequestAverageWaitTimesForGameModes.
	/// </summary>
	private WaitingTimes gameModeAvgWaitTimes;
	private MatchmakingPanel mmPanel;
	private bool m_PlayerSpawned;
	private bool m_MmPanelAvailable;
	/// <summary>
	/// Set when the join-queue UI opens, so it opens at most once for this component.
	/// </summary>
	private bool m_AutoQueueTriggered;
	private GameObject m_LocalUser;
	private QueueStatus concurrencyState;
	public QueueStatus ConcurrencyState
	{
		get
		{
			return this.concurrencyState;
		}
	}
	private void Awake()
	{
		// Awake needs a NetworkUserClientState with its Character already set on the same object.
		CharacterData character = base.GetComponent<NetworkUserClientState>().Character;
		character.AddChangeHandler("matchmakingInfo.targetMatchmakingType", new PropertySystem.PropertyChangedHandler(this.OnStateChange));
		this.mmPanel = new MatchmakingPanel(base.GetComponent<NetworkUserClientState>().Character);
		base.StartCoroutine(this.UpdatePanel());
		PlayerControlClient.OnPlayerSpawnedHandler += new PlayerControlClient.OnPlayerSpawned(this.OnPlayerSpawned);
		TUUISocialRightQueueItem.UpdateUIMatchmakingAvailbility += new TUUISocialRightQueueItem.UIMatchmakingAvailbilityUpdate(this.SocialRightLoaded);
		this.m_LocalUser = IGameUI.GetLocalUser();
		this.concurrencyState = new QueueStatus();
	}
	/// <summary>
	/// Removes both static subscriptions so the events stop calling into a destroyed component.
	/// </summary>
	private void OnDestroy()
	{
		PlayerControlClient.OnPlayerSpawnedHandler -= new PlayerControlClient.OnPlayerSpawned(this.OnPlayerSpawned);
		TUUISocialRightQueueItem.UpdateUIMatchmakingAvailbility -= new TUUISocialRightQueueItem.UIMatchmakingAvailbilityUpdate(this.SocialRightLoaded);
	}
	private void OnPlayerSpawned(bool spawned)
	{
		this.m_PlayerSpawned = spawned;
	}
	private void SocialRightLoaded(bool loaded)
	{
		this.m_MmPanelAvailable = loaded;
		if (loaded)
		{
			RegistrySingleton<ClientEventRecorder>.instance.PushFlag(ClientEventFlag.UISocialRightLoaded);
		}
	}
	private IEnumerator UpdatePanel()
	{
		WaitForSeconds interval = new WaitForSeconds(0.25f);
		while (true)
		{
			yield return interval;
			this.mmPanel.UpdatePanel();
			// Checked on every tick until all three conditions hold. If the ruleset forbids
			// competitive matchmaking from here, the flag stays false and the check repeats.
			if (this.m_PlayerSpawned && this.m_MmPanelAvailable && !this.m_AutoQueueTriggered)
			{
				IGameModeRuleset gameModeRuleset = GameModeManager.Get().GameModeRuleset;
				if (gameModeRuleset.canCompetitiveMatchmakeFrom)
				{
					IGameUI.OpenMatchmakingJoinQueue();
					this.m_AutoQueueTriggered = true;
				}
			}
		}
	}
	private void HandleCTRLNotification()
	{
		if (this.m_LocalUser == null)
		{
			this.m_LocalUser = IGameUI.GetLocalUser();
		}
		DisplayNameProviderClient componentInChildren = this.m_LocalUser.GetComponentInChildren<DisplayNameProviderClient>();
		if (componentInChildren)
		{
			string displayNameNormalised = componentInChildren.displayName.DisplayNameNormalised;
			int num = 0;
			if (PlayerPrefs.HasKey("CTRLMouseMode" + displayNameNormalised))
			{
				num = PlayerPrefs.GetInt("CTRLMouseMode" + displayNameNormalised);
				if (num >= 5)
				{
					return;
				}
			}
			else
			{
				PlayerPrefs.SetInt("CTRLMouseMode" + displayNameNormalised, 1);
				IGameUI.PrimaryNotification("Press CTRL to enter mouse mode", true, 3, Faction.UNKNOWN, null, null, null, TUUINotification.PriorityLevel.Low);
				return;
			}
			PlayerPrefs.SetInt("CTRLMouseMode" + displayNameNormalised, num + 1);
			IGameUI.PrimaryNotification("Press CTRL to enter mouse mode", true, 3, Faction.UNKNOWN, null, null, null, TUUINotification.PriorityLevel.Low);
		}
	}
	private void OnStateChange(object sender, StringBuilder path, object oldValue, object newValue)
	{
		// Queue changes are ignored while the loaded game mode is itself competitive, so the queue
		// panel stays hidden during such a match.
		if (GameModeManager.Get().GameMode.gameModeTemplateRuleset.matchmakingType.IsCompetitive())
		{
			return;
		}
		MatchmakingType matchmakingType = (MatchmakingType)newValue;
		// A competitive type opens the panel and NONE hides it; any other value leaves the panel
		// as it is.
		if (matchmakingType.IsCompetitive())
		{
			this.mmPanel.Show(matchmakingType);
		}
		if (matchmakingType == MatchmakingType.NONE)
		{
			this.mmPanel.Hide();
		}
	}
	public bool AbortQueuing()
	{
		// When the action is blocked, a notification is shown and false is returned. A true result
		// only means the abort request was sent.
		if (!base.GetComponent<ActionPermissionComponent>().CheckActionAllowed<Csu>())
		{
			IGameUI.SecondaryNotification(TextID.UIGameGroupingBattleMap, true, 3, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
			return false;
		}
		base.networkView.RPC("RPCMatchmakingAbort", uLink.RPCMode.Server, new object[0]);
		return true;
	}
	public void RequestAverageWaitTimesForGameModes()
	{
		base.networkView.RPC("RequestAverageWaitTimesForGameModes", uLink.RPCMode.Server, new object[0]);
	}
	[RPC]
	private void ReceiveAverageWaitTimesForGameModes(WaitingTimes waitTimes)
	{
		this.gameModeAvgWaitTimes = waitTimes;
	}
	[RPC]
	private void TransferAcceptanceProcessStarted(int transferId, int gameModeHash)
	{
		this.mmPanel.TransferAcceptanceProcessStarted(transferId, gameModeHash);
	}
	[RPC]
	private void RPCConcurrencyStatusUpdate(QueueStatus state)
	{
		this.concurrencyState = state;
		Logging.Logger.Info(GameEngineLog.MATCHMAKING_LOGIC, "Concurrency State changed: " + this.concurrencyState);
	}
	[RPC]
	private void RPCMatchmakingRequestFailed(byte code)
	{
		// The byte from the server is cast straight to the status enum and then goes through the
		// same warning path as a local permission check.
		AwaitingGroupMatchmakingStatus reason = (AwaitingGroupMatchmakingStatus)code;
		if (this.mmPanel != null)
		{
			// Hide is ignored if a join is already under way.
			this.mmPanel.Hide();
		}
		IGameUI.FadeToBlack(false, false, 0f);
		Logging.Logger.Error(GameEngineLog.MATCHMAKING_LOGIC, "MatchmakingRequestFailed! permissions  " + base.GetComponent<ActionPermissionComponent>().ToString<AwaitingGroupMatchmakingStatus>());
		this.DisplayWarning(reason);
	}
	/// <summary>
	/// Returns the minimum wait until the server's wait times have arrived.
	/// </summary>
	public int GetAverageWaitTimeForGameMode(int gameModeHash, int tier)
	{
		if (this.gameModeAvgWaitTimes == null)
		{
			return WaitingTimes.AVG_WAITTIME_MIN;
		}
		return this.gameModeAvgWaitTimes.GetWaitingTime(gameModeHash, tier);
	}
	public bool VerifyPermissionsWithErrorMessage(bool showWarning = true)
	{
		ActionPermissionComponent component = base.GetComponent<ActionPermissionComponent>();
		// A missing permission component counts as allowed. When the action is blocked, only the
		// first blocking flag produces a warning.
		if (component != null && !component.CheckActionAllowed<AwaitingGroupMatchmakingStatus>())
		{
			Logging.Logger.Info(GameEngineLog.NETWORK_USER, "!permissions.CheckActionAllowed...");
			if (showWarning)
			{
				this.DisplayWarning(component.GetFirstBlockingFlag<AwaitingGroupMatchmakingStatus>());
			}
			return false;
		}
		return true;
	}
	public bool VerifyPermissionsWithErrorMessage(IGameMode gameMode, bool showWarning)
	{
		// A null or non-competitive game mode passes without any permission check.
		return gameMode == null || !gameMode.gameModeTemplateRuleset.matchmakingType.IsCompetitive() || this.VerifyPermissionsWithErrorMessage(showWarning);
	}
	private void DisplayWarning(AwaitingGroupMatchmakingStatus reason)
	{
		// Instance switch, unavailable matchmaking and any reason not listed all show the same
		// maintenance popup.
		switch (reason)
		{
		case AwaitingGroupMatchmakingStatus.BLOCKED_AS_GROUP_NON_LEADER:
			IGameUI.PrimaryNotification(LocalizedString.New(TextID.UIGameGroupingBattleMap, new object[0]), true, 3, Faction.UNKNOWN, null, null, null, TUUINotification.PriorityLevel.Low);
			break;
		case AwaitingGroupMatchmakingStatus.BLOCKED_BY_MEMBER_GAMEMODE:
			UIPopupHelper.ShowConfirmationBoxOneButton(TextManager.Text(TextID.UIHangarWarningLabel), TextManager.Text(TextID.MatchmakingGroupMembersEngaged), TUUILayer.OptionsPopup);
			break;
		case AwaitingGroupMatchmakingStatus.BLOCKED_BY_CHALLENGE_IN_PROGRESS:
			IGameUI.PrimaryNotification(TextManager.Text(TextID.MatchmakingActionBlockedInChallenge), true, 3, Faction.UNKNOWN, null, null, null, TUUINotification.PriorityLevel.Low);
			break;
		case AwaitingGroupMatchmakingStatus.BLOCKED_BY_INSTANCES_LOCKED:
			UIPopupHelper.ShowConfirmationBoxOneButton(TextManager.Text(TextID.UIHangarWarningLabel), TextManager.Text(TextID.MatchmakingBlockedByUpdate), TUUILayer.OptionsPopup);
			break;
		case AwaitingGroupMatchmakingStatus.BLOCKED_BY_INSTANCE_SWITCH:
		case AwaitingGroupMatchmakingStatus.MATCHMAKING_UNAVAILABLE:
			UIPopupHelper.ShowConfirmationBoxOneButton(TextManager.Text(TextID.UIHangarWarningLabel), TextManager.Text(TextID.MatchmakingBlockedByMaintenance), TUUILayer.OptionsPopup);
			break;
		default:
			UIPopupHelper.ShowConfirmationBoxOneButton(TextManager.Text(TextID.UIHangarWarningLabel), TextManager.Text(TextID.MatchmakingBlockedByMaintenance), TUUILayer.OptionsPopup);
			break;
		}
	}
}

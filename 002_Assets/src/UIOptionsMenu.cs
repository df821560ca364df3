/*
 * Drives the in-match pause menu. On start it decides whether the surrender and exit-map buttons
 * can be used and which exit prompt applies. Each button click raises a two-button confirmation
 * box and sets its own awaiting flag. Every frame, HandleConfirmation reads the shared message-box
 * Cancel and Confirm values from the data store and, for each set flag, either clears it or
 * carries out logout, a return to the faction's default map, or surrender. In PvP, a coroutine
 * keeps surrender availability current. Opening and destroying the scene notify IGameUI, so the
 * pause state is reported as paired open and close calls.
 */
using System.Collections;
using UnityEngine;
using Assets.Scripts.Game.Events.Systems;

public class UIOptionsMenu : TUUIBaseScene
{
    public GameObject ExitMapButton;
    public GameObject SurrenderButton;

    /// <summary>
    /// Taken from the game mode manager's object at start; the countdown coroutine and the
    /// surrender confirmation both call it without a null check, so it must be present in PvP.
    /// </summary>
    private SurrenderManagerClient surrenderManager;
    /// <summary>
    /// Each awaiting flag is set by its click handler and cleared by HandleConfirmation on either
    /// answer; while it is set, clicking the same button again does nothing.
    /// </summary>
    private bool m_bAwaitingLogoutConfirmation;
    private bool m_bAwaitingExitConfirmation;
    private bool m_bAwaitingSurrenderConfirmation;
	private GroupingUserClient groupingUser;
	/// <summary>
	/// Decided once in InternalStart; when true, the exit prompt uses the group text and
	/// GoToBaseMap leaves the group before changing map.
	/// </summary>
	private bool useGroupingExitMapPopup;
    /// <summary>
    /// Only alters the exit and logout prompts; surrender confirmation ignores it.
    /// </summary>
    private bool isChallengeMode;

    protected override void InternalStart()
    {
        // Paired with OnPauseMenuClosed in InternalOnDestroy.
        IGameUI.OnPauseMenuOpen();

        surrenderManager = GameModeManagerClient.Get().GetComponent<SurrenderManagerClient>();
        groupingUser = IGameUI.GetGroupingUser();

        // In PvE the surrender button stays disabled for the whole menu lifetime and no countdown
        // coroutine runs; in PvP the coroutine manages it instead.
        if (!MatchmakingTypeExtensions.IsPvP(GameModeManager.Get().GameModeRuleset.matchmakingType))
        {
            if (SurrenderButton != null)
            {
                SurrenderButton.GetComponent<BoxCollider>().enabled = false;
                SurrenderButton.GetComponent<TUUIButton>().isEnabled = false;
                // The tooltip collider stays enabled while the button is inert, so hovering still
                // shows why surrender is unavailable.
                SurrenderButton.GetComponentInChildren<TUUITooltipSource>().collider.enabled = true;
                this.SetProperty("SurrenderTooltip", TextManager.Text(TextID.OptionsSurrenderUnavailablePvE));
            }
        }
        else StartCoroutine(SetSurrenderTooltip());

        IGameModeRuleset gameModeRuleset = GameModeManager.Get().GameModeRuleset;

        // Challenge mode makes exit and logout use the base-map prompts even in PvP.
        if (GameModeModifications.HasActiveModification<ChallengeModeModification>(GameModeManager.Get().GameMode))
        {
            isChallengeMode = true;
        }

        // A ruleset that hides the exit button leaves it on screen but disables its collider and
        // button state, so clicks do not reach OnExitMapClicked.
        if (gameModeRuleset != null &&
            !gameModeRuleset.ShowPauseMenuExitMapButton &&
            ExitMapButton != null)
        {
            ExitMapButton.GetComponent<BoxCollider>().enabled = false;
            ExitMapButton.GetComponent<TUUIButton>().isEnabled = false;
        }

		// Override condition to use specific pop-up
		useGroupingExitMapPopup = false;

		// The group flow is used only when the ruleset asks to leave groups on exit, the user is
		// in a group, and IsMemeberCrossInstance returns false; any other case keeps the plain
		// flow.
		if (gameModeRuleset != null &&
			gameModeRuleset.LeaveGroupOnPauseMenuExit &&
			groupingUser != null &&
			groupingUser.InGroup &&
			!groupingUser.IsMemeberCrossInstance())
		{
			useGroupingExitMapPopup = true;
		}
    }

    protected override void InternalUpdate()
    {
        HandleConfirmation();
    }

    protected override void InternalOnDestroy()
    {
        IGameUI.OnPauseMenuClosed();
    }

    /// <summary>
    /// Keeps the surrender button disabled until the manager allows it, refreshing the countdown
    /// once per second. It then polls every 10 seconds until the remaining match time drops below
    /// DropTimings.minimumTimeNeeded and disables the button again with a too-late tooltip.
    /// </summary>
    IEnumerator SetSurrenderTooltip()
    {
        if (SurrenderButton == null)
        {
            yield break;
        }

        // Re-read after every one-second wait, so any change in the manager's delay is followed.
        int secondsLeft = surrenderManager.GetSecondsBeforeAllowed();
        ClockTimeStamp time = new ClockTimeStamp();

        BoxCollider     buttonCollider = SurrenderButton.GetComponent<BoxCollider>();
        TUUIButton      buttonButton = SurrenderButton.GetComponent<TUUIButton>();
        Collider        tooltipCollider = SurrenderButton.GetComponentInChildren<TUUITooltipSource>().collider;

        // Example: with 75 seconds reported, the tooltip shows the trimmed time string and the
        // button stays disabled; the loop ends once the manager reports zero or less.
        while (secondsLeft > 0)
        {
            time.seconds = secondsLeft;
            string timeString = time.ToString();
            // Cuts the first three characters, the hours part and its separator, so only minutes
            // and seconds remain. This assumes ClockTimeStamp formats with a two-digit hour prefix.
            timeString = timeString.Remove(0, 3);   // remove hours from string
            this.SetProperty("SurrenderTooltip", string.Format(TextManager.Text(TextID.UIGameEarlySurrenderTooltip), timeString));
            // Re-applied on every pass, so the button stays disabled even if something else
            // enabled it during the wait.
            buttonCollider.enabled = false;
            buttonButton.isEnabled = false;
            tooltipCollider.enabled = true;

            yield return new WaitForSeconds(1);
            secondsLeft = surrenderManager.GetSecondsBeforeAllowed();
        }


        // Once allowed, the button becomes clickable and its tooltip collider is switched off.
        buttonCollider.enabled = true;
        buttonButton.isEnabled = true;
        tooltipCollider.enabled = false;
        
        // Checked only every ten seconds, so the button can stay enabled for up to about ten
        // seconds after the remaining time falls below DropTimings.minimumTimeNeeded.
        while (IGameUI.GetTimeLeft().TotalSeconds >= DropTimings.minimumTimeNeeded)
        {
            yield return new WaitForSeconds(10);
        }

        if (IGameUI.GetTimeLeft().TotalSeconds < DropTimings.minimumTimeNeeded)
        {
            buttonCollider.enabled = false;
            buttonButton.isEnabled = false;
            tooltipCollider.enabled = true;
            this.SetProperty("SurrenderTooltip", TextManager.Text(TextID.ChatBoxSurrenderTooLate));
            yield break;
        }
    }

    /// <summary>
    /// Runs every frame. Cancel is checked before confirm, so a frame that reports both counts as
    /// cancel. Clearing a flag before acting keeps the action from repeating on later frames while
    /// the data store values still read true.
    /// </summary>
    void HandleConfirmation()
    {
        if (m_bAwaitingLogoutConfirmation)
        {
            if (TUUIDataStore.instance.GetValue<bool>("MessageBox.CancelClicked"))
            {
                m_bAwaitingLogoutConfirmation = false;
                IGameUI.SetPauseMenuConfirmation(false);
            }
            else if (TUUIDataStore.instance.GetValue<bool>("MessageBox.ConfirmClicked"))
            {
                m_bAwaitingLogoutConfirmation = false;
                IGameUI.SetPauseMenuConfirmation(false);

                GameObject localUser = IGameUI.GetLocalUser();
                if (localUser)
                {
                    // The quit notice goes to the server through the user's network view before
                    // the logout event and ClientApplication.Logout run; without a local user or
                    // view, logout still proceeds.
                    uLink.NetworkView netView = uLink.NetworkView.Get(localUser);
                    if (netView)
                    {
                        netView.RPC("PlayerQuitFromOptions", uLink.RPCMode.Server);
                    }
                }

                LogoutEvent onLogoutEvent = new LogoutEvent();
                EventDispatcher.instance.DispatchEvent(onLogoutEvent, true);

                ClientApplication.instance.Logout();
            }
        }
        if (m_bAwaitingExitConfirmation)
        {
            if (TUUIDataStore.instance.GetValue<bool>("MessageBox.CancelClicked"))
            {
                m_bAwaitingExitConfirmation = false;
                IGameUI.SetPauseMenuConfirmation(false);
            }
            else if (TUUIDataStore.instance.GetValue<bool>("MessageBox.ConfirmClicked"))
            {
                m_bAwaitingExitConfirmation = false;
                IGameUI.SetPauseMenuConfirmation(false);
                // The pause-menu confirmation is cleared before the map change starts.
                GoToBaseMap();
            }
        }
        if (m_bAwaitingSurrenderConfirmation)
        {
            if (TUUIDataStore.instance.GetValue<bool>("MessageBox.CancelClicked"))
            {
                m_bAwaitingSurrenderConfirmation = false;
                IGameUI.SetPauseMenuConfirmation(false);
            }
            else if (TUUIDataStore.instance.GetValue<bool>("MessageBox.ConfirmClicked"))
            {
                m_bAwaitingSurrenderConfirmation = false;
                IGameUI.SetPauseMenuConfirmation(false);

                // Surrender starts and the menu closes in the same frame as the confirm.
                surrenderManager.StartSurrender();
                IGameUI.ClosePauseMenu();
            }
        }
    }

    void GoToBaseMap()
    {
		if (useGroupingExitMapPopup)
		{
			// netUser comes from the base scene; if it is null, only a warning is logged and the
			// map change still goes ahead.
			if (netUser != null)
			{
				Logging.Logger.Info(UILog.UI_SCENES, "Automatically leaving a group because of escaping to a base map via options menu");
				GroupingUserClient groupingUser = netUser.GetComponent<GroupingUserClient>();
				if (groupingUser != null)
				{
					groupingUser.LeaveGroup();
				}
			}
			else
			{
				Logging.Logger.Warning(UILog.UI_SCENES, "Error while trying to leave a group - net user wasn't found");
			}
		}

        GameObject localUser = IGameUI.GetLocalUser();
        if (localUser)
        {
            uLink.NetworkView netView = uLink.NetworkView.Get(localUser);
            if (netView)
            {
                netView.RPC("PlayerQuitFromOptions", uLink.RPCMode.Server);
            }
        }

        // The destination is the name of the default game mode for the local faction; GoToMap's
        // result is only logged, not acted on.
        Faction team = IGameUI.GetFactionClient(null);
        string mapName = RegistrySingleton<GameModeProvider>.instance.GetFactionDefaultGameMode(team).name;

        Debug.Log("MapName: " + mapName);
        Debug.Log(GoToMap(mapName, true));

        // Closes even when GoToMap returned false, for example when the player is already on that
        // map.
        IGameUI.ClosePauseMenu();
    }

    private bool GoToMap(string mapName, bool MatchMakingFlag)
    {
        // Returns false and dispatches nothing when there is no ClientApplication or the current
        // game mode already has this name. Otherwise it needs a local user with
        // NetworkUserClientState, whose character's current bot id goes into the request.
        if (ClientApplication.instance != null &&
            ClientApplication.instance.CurrentGameMode.name != mapName)
        {
            ChangeMapRequest requestGameInstance = new ChangeMapRequest();
            NetworkUserClientState NetUser = IGameUI.GetLocalUser().GetComponent<NetworkUserClientState>();
            requestGameInstance.BotBuildName = NetUser.Character.currentBotId.ToString();
            requestGameInstance.VehicleMode = false;
            requestGameInstance.GameModeName = mapName;
            requestGameInstance.UseMatchmaking = MatchMakingFlag;
            EventDispatcher.instance.DispatchEvent(requestGameInstance, true);
            return true;
        }

        return false;
    }

    public void OnResumeClicked()
    {
        IGameUI.ClosePauseMenu();
    }

    public void OnSettingsClicked()
    {
        IGameUI.OnSettingsMenuOpen();
    }

    public void OnSurrenderClicked()
    {
        if (!m_bAwaitingSurrenderConfirmation)
        {
            // Set before any box is shown; HandleConfirmation clears it once the data store
            // reports an answer.
            m_bAwaitingSurrenderConfirmation = true;

            // only ask confirmation in PVP
            if (MatchmakingTypeExtensions.IsPvP(GameModeManager.Get().GameModeRuleset.matchmakingType))
            {
                UIPopupHelper.ShowConfirmationBoxTwoButton(TextManager.Text(TextID.OptionsSurrenderHeading), TextManager.Text(TextID.OptionsSurrenderConfirm), TUUILayer.OptionsPopup);
            }

            IGameUI.SetPauseMenuConfirmation(true);
        }
    }

    public void OnExitMapClicked()
    {
        // When the mod hook handles the exit it returns true, and the menu sets no flag and shows
        // no box.
        if (TFUMod.Hooks.OptionsExitMap(this))
        {
            return;
        }

        if (!m_bAwaitingExitConfirmation)
        {
            // Prompt choice: PvP outside challenge mode gets the leave-match text. Otherwise, the
            // group-confirm base text is used when useGroupingExitMapPopup is set, and the plain
            // base text when it is not.
            m_bAwaitingExitConfirmation = true;

            // only ask confirmation in PVP
            if (!isChallengeMode && MatchmakingTypeExtensions.IsPvP(GameModeManager.Get().GameModeRuleset.matchmakingType))
            {
                UIPopupHelper.ShowConfirmationBoxTwoButton(TextManager.Text(TextID.OptionsGenericLeaveMatchTitle), TextManager.Text(TextID.OptionsGenericLeaveMatchBody), TUUILayer.OptionsPopup);
            }
			else if (useGroupingExitMapPopup)
			{
                UIPopupHelper.ShowConfirmationBoxTwoButton(TextManager.Text(TextID.OptionsBaseTitle), TextManager.Text(TextID.OptionsBaseGroupConfirm), TUUILayer.OptionsPopup);
            }
            else
            {
                UIPopupHelper.ShowConfirmationBoxTwoButton(TextManager.Text(TextID.OptionsBaseTitle), TextManager.Text(TextID.OptionsBaseConfirm), TUUILayer.OptionsPopup);
            }

            // Marks a confirmation as pending in IGameUI; each answer in HandleConfirmation resets
            // it to false.
            IGameUI.SetPauseMenuConfirmation(true);
        }
    }

    public void OnLogoutClicked()
    {
        // A true result from the mod hook replaces the whole logout flow.
        if (TFUMod.Hooks.OptionsLogout(this))
        {
            return;
        }

        if (!m_bAwaitingLogoutConfirmation)
        {
            // PvP outside challenge mode warns about leaving the match; every other case gets the
            // logout text under the base title.
            m_bAwaitingLogoutConfirmation = true;

            // only ask confirmation in PVP
            if (!isChallengeMode && MatchmakingTypeExtensions.IsPvP(GameModeManager.Get().GameModeRuleset.matchmakingType))
            {
                UIPopupHelper.ShowConfirmationBoxTwoButton(TextManager.Text(TextID.OptionsGenericLeaveMatchTitle), TextManager.Text(TextID.OptionsGenericLeaveMatchBody), TUUILayer.OptionsPopup);
            }
            else
            {
                UIPopupHelper.ShowConfirmationBoxTwoButton(TextManager.Text(TextID.OptionsBaseTitle), TextManager.Text(TextID.OptionsLogoutConfirm), TUUILayer.OptionsPopup);
            }

            IGameUI.SetPauseMenuConfirmation(true);
        }
    }
}

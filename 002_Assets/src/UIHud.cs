using Assets.Scripts.Game.Events.Notifications;
using System.Collections;
using System.Collections.Generic;
using Game.Progression;
using Fabric;
using UnityEngine;
using Frontend = IGameUI;

//--------------------------------------------------------------
// Class: UIHud
// Desc: Main hud
//--------------------------------------------------------------
public class UIHud : MonoBehaviour
	{
	//--------------------------------------------------------------------------
	// Members
	private bool bScoreboardOpened = false;
    private bool bTierProgressionOpened = false;
	private bool bGameOver = false;
	private GameOverEvent gameOverEvent;

	private GameModeManagerClient m_gameModeManagerClient;

    private bool awaitingHonorConfirmation;

    private NetworkUserClientState NetUserClientState;

	//--------------------------------------------------------------------------
	// Unity methods	
	//--------------------------------------------------------------------------	
	
	//--------------------------------------------------------------------------
	// Desc: Awake function
	void Awake()
	{
		m_gameModeManagerClient = GameModeManagerClient.Get();

		// Without a game mode manager the waiting screen is not opened.
		if (!m_gameModeManagerClient)
		{
			return;
		}

		// opens WAITING screen for dropspot selection
		Frontend.OpenPlayerWaiting();
	}

	//--------------------------------------------------------------------------
	// Desc: Handles scoreboard and tier progression keys
	void Update()
	{
		if (!bGameOver)
		{
			// prevents issues with handling non-referenced scoreboard lockups
			if (UILoadingScreen.IsLoadingScreenShown())
			{
				return;
			}

			// open scoreboard on show-key
			if (!bScoreboardOpened
				&& InputManager.IsActionHeld(InputToAction.ActionIndex.ShowScoreboard, InputToAction.InputContext.InGame))
			{
				InputManager.PushContext(InputToAction.InputContext.Scoreboard);
				UIResultScreen.SetResultScreenMode(UIResultScreen.ResultScreenMode.LiveEnabled);
				EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_ShowScene("UIResultScreen"), true);
				OpenScoreboardEvent openEvent = new OpenScoreboardEvent();
				EventDispatcher.instance.DispatchEvent(openEvent, true);
				bScoreboardOpened = true;
			}
			// close scoreboard on key un-press
			else if (bScoreboardOpened
				&& (InputManager.IsActionNotHeld(InputToAction.ActionIndex.ShowScoreboard, InputToAction.InputContext.Scoreboard)
				|| InputManager.CurrentContext() != InputToAction.InputContext.Scoreboard))
			{
				InputManager.PopContext(InputToAction.InputContext.Scoreboard);
				UIResultScreen.SetResultScreenMode(UIResultScreen.ResultScreenMode.LiveDisabled);
				CloseScoreboard closeEvent = new CloseScoreboard();
				EventDispatcher.instance.DispatchEvent(closeEvent, true);

				EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_HideScene("UIResultScreen", false), true);
				bScoreboardOpened = false;
			}

 			// open tier progression on show-key
            if (!bTierProgressionOpened
				&& InputManager.IsActionHeld(InputToAction.ActionIndex.ShowTierProgression, InputToAction.InputContext.InGame))
			{
                Frontend.OpenTierProgression(false);
				bTierProgressionOpened = true;
            }
			// close tier progression on key un-press
            else if(bTierProgressionOpened
				&& (InputManager.IsActionNotHeld(InputToAction.ActionIndex.ShowTierProgression, InputToAction.InputContext.TierProgression)
				|| InputManager.CurrentContext() != InputToAction.InputContext.TierProgression))
			{
                EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_HideScene("UITierProgression", false), true);
				bTierProgressionOpened = false;
            }

            if (awaitingHonorConfirmation)
            {
                // The flag is only cleared, and the server told, once the message box reports a
                // confirm click.
                if (TUUIDataStore.instance.GetValue<bool>("MessageBox.ConfirmClicked"))
                {
                    awaitingHonorConfirmation = false;
                    TUUIConnectorClient connector = NetUserClientState.GetComponent<TUUIConnectorClient>();
                    connector.SetViewedHonourReducedScreen();
                }
            }
		}
	}

	//--------------------------------------------------------------------------
	// Desc: Start function
	void Start()
	{
		EventDispatcher.instance.AddEventListener<GameOverEvent>(this, OnGameOver);
		EventDispatcher.instance.AddEventListener<RespawnCompleteEvent>(this, OnRespawnComplete);
		EventDispatcher.instance.AddEventListener<ShowHudEvent>(this, OnShowHud);
		EventDispatcher.instance.AddEventListener<HideHudEvent>(this, OnHideHud);

        // show fanfare screen if game already over when we enter the map (may happen with a long loading screen)
        if (GameModeManager.Get().IsGameOver)
        {
            NetworkUserClient user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
            // These null cases are only logged; execution continues, so a null here leads to an
            // exception on the next line.
            if (user == null) { Debug.LogError("UIHud: Start: user is null"); }
            NetworkUserClientState state = user.GetComponent<NetworkUserClientState>();
            if (state == null) { Debug.LogError("UIHud: Start: userState is null"); }
            // do not show the post end game rewards because _if and only if_ the game was over when 
            // entering this UI, it means that a GameOver ServerAction was issued before this client
            // was ready to listen to its RPC and thus the end game rewards did not execute.
            // The only viable option at that point is not to show it at all.
            state.Character.sessionStats.m_FinishedEndOfGameRewards = true;

            OpenGameOverUI(GameModeManager.Get().WinningFaction);
        }
        else
        {
            // Exactly one of these two paths announces the result: immediately when the game is
            // already over, otherwise through the handler.
            GameModeManager.Get().OnGameOverHandler += OpenGameOverUI;
        }

        NetUserClientState = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser.gameObject.GetComponent<NetworkUserClientState>();

        StartCoroutine(EnteringInnerBase());
    }

	//--------------------------------------------------------------------------
	// Desc: Cleanup event handlers
	void OnDestroy()
	{
		EventDispatcher.instance.RemoveEventListener<GameOverEvent>(OnGameOver);
		EventDispatcher.instance.RemoveEventListener<RespawnCompleteEvent>(OnRespawnComplete);
		EventDispatcher.instance.RemoveEventListener<ShowHudEvent>(OnShowHud);
		EventDispatcher.instance.RemoveEventListener<HideHudEvent>(OnHideHud);

		GameModeManager.Get().OnGameOverHandler -= OpenGameOverUI;
	}
	
	//--------------------------------------------------------------------------
	// Desc: Event handler for game over.
	void OnGameOver(GameOverEvent ev)
	{
		bGameOver = true;
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIDeathScreen", false), true);
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIPOSConfirmation", false), true);
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_ShowScene("UIHud"), true);
		StartCoroutine(CoroutineOnGameOver());
	}

	IEnumerator CoroutineOnGameOver()
	{
		// wait out of tutorial before hiding hud and opening final rank fanfare
		while (UITutorialMentorPanels.Instance != null && UITutorialMentorPanels.Instance.IsPlaying())
		{
			yield return new WaitForSeconds(1f);
		}

		// close all scenes on stack
		TUUIRoot.TUUIEvent_CloseAll ev =
			 new TUUIRoot.TUUIEvent_CloseAll(new TUUILayer[] {
										TUUILayer.Popup0,
										TUUILayer.Popup1,
										TUUILayer.Deploying,
										TUUILayer.PopupTutorial,
										TUUILayer.UISocialLeft, // force closes Roster
										TUUILayer.UISocialRight,
										TUUILayer.Popup4,		// Friend/Ignore quickaction widgets
										TUUILayer.AFK}, false);

		EventDispatcher.instance.DispatchEvent(ev, true);

		// open final rank fanfare
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIFanfareScreenV3", TUUILayer.Popup1, false), true);
	}

	IEnumerator EnteringInnerBase()
    {
        // The fixed three-second delay gives the match scene time to settle before the honour
        // check.
        yield return new WaitForSeconds(3f);

        if (GameModeManager.Get().GameMode.IsInnerBase)
        {
            ShowHonorNotificationIfNeeded();
        }
    }

	//--------------------------------------------------------------------------
	// Desc: Handles late game over events
	void OnRespawnComplete(RespawnCompleteEvent ev)
	{
		// handle late game over events
		if (gameOverEvent != null)
		{
			OnGameOver(gameOverEvent);
			gameOverEvent = null;
		}
	}
	
	//--------------------------------------------------------------------------
	// Desc: Shows the hud
	void OnShowHud(ShowHudEvent ev)
	{
		gameObject.SetActive(true);
	}
	
	//--------------------------------------------------------------------------
	// Desc: Hides the hud
	void OnHideHud(HideHudEvent ev)
	{
		gameObject.SetActive(false);
	}

	//--------------------------------------------------------------------------
	// Desc: Closes the scoreboard if it is open
	void OnDisable()
	{
		// Disabling the HUD with the scoreboard open pops the context and hides the result screen,
		// so input is not left stuck in Scoreboard.
		if (bScoreboardOpened)
        {
			InputManager.PopContext(InputToAction.InputContext.Scoreboard);
			UIResultScreen.SetResultScreenMode(UIResultScreen.ResultScreenMode.LiveDisabled);
			CloseScoreboard closeEvent = new CloseScoreboard();
			EventDispatcher.instance.DispatchEvent(closeEvent, true);

			EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_HideScene("UIResultScreen", false), true);
			bScoreboardOpened = false;
		}
	}

	//--------------------------------------------------------------------------
	// Desc: Announces the match result
	void OpenGameOverUI(Faction winner)
	{
		TextID gameOverMessage = m_gameModeManagerClient.GameModeRuleset.gameOverMessage;
		int gameOverDelay = m_gameModeManagerClient.GameModeRuleset.gameOverDelay;
		// A ruleset message uses the ruleset delay; otherwise a generic text is shown with no
		// delay. Any other faction value announces nothing.
		if (gameOverMessage != TextID.INVALID)
		{
			switch (winner)
			{
			case Faction.UNKNOWN:
				Frontend.MatchDrawn(gameOverMessage, gameOverDelay);
				break;
			case Faction.AUTOBOT:
				Frontend.AutobotsVictory(gameOverMessage, gameOverDelay);
				break;
			case Faction.DECEPTICON:
				Frontend.DecepticonsVictory(gameOverMessage, gameOverDelay);
				break;
			}
		}
		else
		{
			switch (winner)
			{
			case Faction.UNKNOWN:
				Frontend.MatchDrawn(TextID.GenericHUDDraw, 0);
				break;
			case Faction.AUTOBOT:
				Frontend.AutobotsVictory(TextID.GenericHUDAutobotWin, 0);
				break;
			case Faction.DECEPTICON:
				Frontend.DecepticonsVictory(TextID.GenericHUDDecepticonWin, 0);
				break;
			}
		}
	}

    void ShowHonorNotificationIfNeeded()
    {
        // show notification to any logged-in user upon entering their first IB match
        if (!NetUserClientState.Character.m_ViewedHonourReducedScreen)
        {
            awaitingHonorConfirmation = true;
            UIPopupHelper.ShowConfirmationBoxOneButton(TextManager.Text(TextID.UIGameAbandonInfoHeading), TextManager.Text(TextID.UIGameAbandonInfoDesc), TUUILayer.OptionsPopup);
        }
    }

}

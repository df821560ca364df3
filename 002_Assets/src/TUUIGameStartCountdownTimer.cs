/*
 * Writes GameStartCountdownTimer.Active and GameStartCountdownTimer.Text into TUUIDataStore every
 * frame, once the client game mode manager is found and the game mode is initialised. An active
 * respawn timer wins. Otherwise the match-start countdown is shown while the match is starting.
 */
using UnityEngine;
using System;

/// <summary>
/// Publishes countdown text to the TUUIDataStore store: a respawn countdown takes priority over the
/// match-start countdown.
/// </summary>
public class TUUIGameStartCountdownTimer : MonoBehaviour{
	
	GameModeManagerClient gameModeManagerClient;
    GameObject localUser;

    void Start()
    {
        localUser = IGameUI.GetLocalUser();
    }
    
    void Update () {

        // The manager is fetched lazily. The frame that first obtains it returns without
        // publishing anything.
        if(!gameModeManagerClient)
        {
            gameModeManagerClient = GameModeManagerClient.Get();
            return;
        }

        if(!GameModeManager.IsInitialised)
        {
            return;
        }

        var authStatusPersonal = gameModeManagerClient.PlayerStatus.GetPlayerStatus(localUser);
        // A null status, meaning no entry for the local user, falls through to the match-start
        // logic.
        if (authStatusPersonal != null && authStatusPersonal.RespawnTimerActive())
        {
            TimeSpan time = TimeSpan.FromSeconds(authStatusPersonal.GetTimer());
            // Only the Minutes and Seconds components are shown, so hours drop out: 3725 s becomes
            // 1 h 2 min 5 s and is shown as "02:05".
            string minutes = string.Format("{0:D2}", time.Minutes);
            string seconds = string.Format("{0:D2}", time.Seconds);

            TUUIDataStore.instance.SetValue("GameStartCountdownTimer.Active",true);
            string c_text = TextManager.Text(TextID.UIGameRespawnIn) + "\n" + minutes + ":" + seconds;
            TUUIDataStore.instance.SetValue("GameStartCountdownTimer.Text",c_text);
			return;
        }

        bool waitingForPlayers = gameModeManagerClient.IsWaitingForPlayers();
        bool startingMatch = gameModeManagerClient.IsStartingMatch();
        float startTimer = gameModeManagerClient.TimeRemainingUntilStart;
        // Hides the timer when neither waiting nor starting, or when under one second remains. For
        // example, 0.6 s left hides it rather than showing "00:00".
        if((!startingMatch && !waitingForPlayers) || startTimer < 1f)
        {
            TUUIDataStore.instance.SetValue("GameStartCountdownTimer.Active",false);
            return;
        }

        // While waiting for players with at least one second on the timer, neither key is written,
        // so the last published Active and Text stay in the store.
        if(waitingForPlayers)
        {
            return;
        }

        TimeSpan c_time = TimeSpan.FromSeconds(startTimer);
        string c_minutes = string.Format("{0:D2}", c_time.Minutes);
        string c_seconds = string.Format("{0:D2}", c_time.Seconds);

        TUUIDataStore.instance.SetValue("GameStartCountdownTimer.Active",true);
        string c_Text = TextManager.Text(TextID.UIGameStarting) + "\n" + c_minutes + ":" + c_seconds;
        TUUIDataStore.instance.SetValue("GameStartCountdownTimer.Text",c_Text);
    }
}

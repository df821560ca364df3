/*
 * Asks the server to start a surrender vote and forwards the server's RPC replies to public events
 * for UI listeners. GetSecondsBeforeAllowed works out from the match timer how long is left until
 * a surrender may be requested.
 */
using System;
using WelreLia;
using UnityEngine;

public class SurrenderManagerClient : uLink.MonoBehaviour
{


    public void StartSurrender()
    {
        base.networkView.RPC("StartSurrenderRequest", uLink.RPCMode.Server);
    }

    public event Action<TextID> OnStartSurrenderFailed;
    public event Action<int> OnUserCountChanged;
    public event Action<int> OnVotesRecievedUpdate;

    [RPC]
    private void StartSurrenderFailed(TextID reason)
    {
        if (OnStartSurrenderFailed != null)
        {
            OnStartSurrenderFailed(reason);
        }
    }

    [RPC]
    private void UserCountChanged(int newUserCount)
    {
        if (OnUserCountChanged != null)
        {
            OnUserCountChanged(newUserCount);
        }
    }
    [RPC]
    private void VotesRecievedUpdate(int votes)
    {
        if (OnVotesRecievedUpdate != null)
        {
            OnVotesRecievedUpdate(votes);
        }
    }

    public int GetSecondsBeforeAllowed()
    {
        // With a 600 second limit and 120 seconds needed, secondsPassed is 480, so 500 seconds
        // left gives 20; the result reaches 0 at 480 left and then turns negative.
        double maxTime = GameModeManager.GetRule<GameModeRuleTimer>().m_timeLimit;
        TimeSpan timeLeft = IGameUI.GetTimeLeft();
        int seconds = (int)timeLeft.TotalSeconds;
        int secondsPassed = (int)maxTime - SurrenderSettings.secondsNeededBeforeAllowed;
        int secondsRemaining = seconds - secondsPassed;
        return secondsRemaining;
    }
    
}

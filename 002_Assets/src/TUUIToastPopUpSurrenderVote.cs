/*
 * Surrender vote toast that shows the starter's name, a countdown, the yes votes so far and the
 * votes needed, and sends the local player's vote to the game mode vote system. Init subscribes to
 * the vote system and the surrender manager for vote, user count and removal updates, and
 * InternalDestroy removes the same handlers. After a vote the active view switches to a voted
 * view; a failed vote or expired display time shows a failed view for five seconds before hiding.
 */
using Assets.Scripts.Game.Events.Systems;
using UnityEngine;

public class TUUIToastPopUpSurrenderVote : TUUIToastPopUpBase
{
    private TUUIToastPopUpVoteData data;
    public UILabel labelName;
    private GameModeVoteSystem voteSystem;
    public GameObject activeVoteParent;
    public GameObject finishedVoteParent;
    public GameObject failedVoteParent;
    public UILabel labelTimer;
    public UILabel labelTimerTitle;
    public UILabel yesVotesLabel;
    public UILabel neededVotesLabel;
    public GameObject votedYesLabel;
    public GameObject votedNoLabel;

    /// <summary>
    /// Countdown in seconds, lowered every frame in Update.
    /// </summary>
    private float timeInSeconds;
    private int votesRecieved;
    /// <summary>
    /// Once set, the Y and N keys are ignored.
    /// </summary>
    private bool hasVoted;
    /// <summary>
    /// While set, the countdown is frozen; the failed view sets it for its five seconds.
    /// </summary>
    private bool surrendered;
    
    public TUUIToastPopUpSurrenderVote()
    {
    }

    public override void OnInit(TUEventToastPopUp theEvent)
    {
        SurrenderManagerClient component = GameModeManagerClient.Get().GetComponent<SurrenderManagerClient>();
        component.OnUserCountChanged += UserCountChanged;
        component.OnVotesRecievedUpdate += VotesRecievedUpdate;
        this.data = (TUUIToastPopUpVoteData)theEvent;
        this.timeInSeconds = data.countdownSeconds;
        this.labelTimer.text = this.ConvertTimeToDisplayTime(this.timeInSeconds);
        this.voteSystem = data.voteSystem;
        this.labelName.text = data.voteStarterName;
        this.yesVotesLabel.text = "0";
        this.votesRecieved = 0;
        this.SetVotesNeededLabel();
        this.finishedVoteParent.SetActive(false);
        this.activeVoteParent.SetActive(true);
        this.voteSystem.OnSurrenderVoteFinished += this.SurrenderVoteFinished;
        this.voteSystem.OnSurrenderVoteRecieved += this.SurrenderVoteRecieved;
        this.voteSystem.OnUserRemoved += UserRemoved;
        this.surrendered = false;
        string displayName = ClientFacade.GetDisplayName();
        // The player who started the vote votes yes automatically; if only one vote is needed, the
        // toast hides at once.
        if (this.data.voteStarterName == displayName)
        {
            this.OnYesClicked();
            if (this.data.votesNeeded == 1)
            {
                this.Hide();
            }
        }
    }

    private void SetVotesNeededLabel()
    {
        // Shows a strict majority of votesNeeded, used as the user count: 5 gives floor(2.5) + 1 =
        // 3, and 4 gives 2 + 1 = 3.
        this.neededVotesLabel.text = (Mathf.FloorToInt((float)this.data.votesNeeded / 2f) + 1).ToString();
    }

    private void Update()
    {
        // Once the countdown passes zero, or while surrendered is set, the stored time is held at
        // 0 and the label stops updating.
        if (this.timeInSeconds >= 0f && !this.surrendered)
        {
            this.timeInSeconds -= Time.deltaTime;
            this.labelTimer.text = this.ConvertTimeToDisplayTime(this.timeInSeconds);
        }
        else
        {
            this.timeInSeconds = 0f;
        }
        if (this.hasVoted)
        {
            return;
        }
        if (InputManager.CurrentContext() == InputToAction.InputContext.Chat)
        {
            return;
        }
        if (InputManager.IsActionPressed(InputToAction.ActionIndex.YKey, InputToAction.InputContext.InGame))
        {
            this.OnYesClicked();
        }
        else if (InputManager.IsActionPressed(InputToAction.ActionIndex.NKey, InputToAction.InputContext.InGame))
        {
            this.OnNoClicked();
        }
    }

    private void OnYesClicked()
    {
        // 1 is sent as a yes vote and 0 as a no vote.
        this.voteSystem.SendVote(WelreLia.Bot.None, 1);
        if (this.activeVoteParent)
        {
            this.activeVoteParent.SetActive(false);
        }
        if (this.finishedVoteParent)
        {
            this.finishedVoteParent.SetActive(true);
        }
        // The voted view holds both answers; the other one is turned off so only the chosen answer
        // shows.
        this.votedNoLabel.SetActive(false);
        this.hasVoted = true;
    }

    private void OnNoClicked()
    {
        this.voteSystem.SendVote(WelreLia.Bot.None, 0);
        if (this.activeVoteParent)
        {
            this.activeVoteParent.SetActive(false);
        }
        if (this.finishedVoteParent)
        {
            this.finishedVoteParent.SetActive(true);
        }
        this.votedYesLabel.SetActive(false);
        this.hasVoted = true;
    }

    public override void ContentRefresh(TUEventToastPopUp theEvent)
    {
    }

    /// <summary>
    /// Replaces the base behaviour: instead of hiding at once, a player who has not voted votes no,
    /// then the failed view runs and hides the toast afterwards.
    /// </summary>
    protected override void ShownTimerFinished()
    {
        if (!this.hasVoted)
        {
            this.OnNoClicked();
        }
        base.StartCoroutine(this.showVoteFailedNotification());
    }

    private string ConvertTimeToDisplayTime(float time)
    {
        // Truncates to whole seconds shown as two digits, for example 9.7 shows as "09".
        return ((int)time).ToString("D2");
    }

    private void SurrenderVoteFinished(bool innerEvent)
    {
        // A passed vote hides the toast at once; a failed one shows the failed view first.
        if (innerEvent)
        {
            this.Hide();
            this.surrendered = false;
        }
        else
        {
            base.StartCoroutine(this.showVoteFailedNotification());
        }
    }
    
    public override void InternalDestroy()
    {
        this.voteSystem.OnSurrenderVoteFinished -= SurrenderVoteFinished;
        this.voteSystem.OnSurrenderVoteRecieved -= SurrenderVoteRecieved;
        this.voteSystem.OnUserRemoved -= UserRemoved;
        // Unsubscribes through the game mode manager's component, the one OnInit subscribed to,
        // which may be absent, so it is checked first.
        SurrenderManagerClient component = GameModeManagerClient.Get().GetComponent<SurrenderManagerClient>();
        if (component)
        {
            component.OnUserCountChanged -= UserCountChanged;
            component.OnVotesRecievedUpdate -= VotesRecievedUpdate;
        }
    }

    private void SurrenderVoteRecieved(bool innerEvent)
    {
        // Only yes votes raise the count; no votes change nothing here.
        if (innerEvent)
        {
            this.votesRecieved++;
            this.yesVotesLabel.text = this.votesRecieved.ToString();
        }
    }

    private void UserCountChanged(int numOfUsers)
    {
        // The user count replaces votesNeeded, and the label shows its majority.
        this.data.votesNeeded = numOfUsers;
        this.SetVotesNeededLabel();
    }

    private void VotesRecievedUpdate(int noOfVotes)
    {
        // The reported total replaces the local count.
        this.votesRecieved = noOfVotes;
        this.yesVotesLabel.text = this.votesRecieved.ToString();
    }

    private void UserRemoved(int voteChoice)
    {
        // A removed user who had voted yes is taken off the count.
        if (voteChoice == 1)
        {
            this.votesRecieved--;
            this.yesVotesLabel.text = this.votesRecieved.ToString();
        }
    }

    private System.Collections.IEnumerator showVoteFailedNotification()
    {
        // The failed view, its wait and the hide all run only when a failed view is assigned.
        if (this.failedVoteParent)
        {
            this.finishedVoteParent.SetActive(false);
            this.failedVoteParent.SetActive(true);
            this.surrendered = true;
            yield return new WaitForSeconds(5f);
            this.failedVoteParent.SetActive(false);
            this.Hide();
            this.surrendered = false;
        }
    }
}

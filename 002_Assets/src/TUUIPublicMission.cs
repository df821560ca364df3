/*
 * Shows a public mission HUD made of three panels: an incoming countdown, an in-progress panel
 * with a timer, total score, score log and relic readout, and a results panel. Event handlers
 * registered in Start store timers, scores and texts, push label values through TUUIDataStore
 * keys, and start ChangeStates. ChangeStates slides the old panel out, waits TweenDuration,
 * deactivates it and slides the new one in. Each frame Update counts down the timers of the
 * current state and refreshes the matching labels. Toast popups fade the whole HUD out and pause
 * the results countdown; when that countdown ends, the mission state is requested again through
 * the connector client.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fabric;
using Assets.Scripts.Game.Events.Systems;

/// <summary>
/// Drives three panels (incoming countdown, progress, results), of which only the one matching
/// m_CurrentState is slid in. Network handlers write label values through TUUIDataStore, and Update runs the
/// timers for the current state.
/// </summary>
public class TUUIPublicMission : MonoBehaviour
{
    /// <summary>
    /// Selects which panel is on screen; NONE means no panel has been slid in yet, so a change away
    /// from it only slides the new panel in.
    /// </summary>
    public enum PublicMissionState
    {
        NONE,
        INCOMMING,
        IN_PROGRESS,
        COMPLETE
    }

    /// <summary>
    /// Selects which of the two alpha-faded asset groups inside the progress panel is visible.
    /// </summary>
    private enum PublicMissionProgressState
    {
        main,
        relics
    }

    #region INSPECTOR ASSIGNED VARIABLES

    public GameObject MissionCompleteObj;
    public GameObject MissionIncommingObj;
    public GameObject MissionProgressObj;

    public TweenPosition MissionCompletePosTween;
    public TweenPosition MissionIncomingPosTween;
    public TweenPosition MissionProgressPosTween;
    public TweenAlpha MainAlphaTween;

    /// <summary>
    /// One fade tween per score log row, indexed by row; DisplayScoreLog indexes this array and
    /// m_ScoreLogItemActive up to ScoreLogItemSize, so that setting must not exceed four.
    /// </summary>
    public TweenAlpha[] PlayerScoreLogTweens = new TweenAlpha[4];

    public TweenScale RelicLabelTweenOut;
    public TweenScale RelicLabelTweenIn;

    public TweenAlpha MissionProgressMainAssetTween;
    public TweenAlpha MissionProgressRelicAssetTween;

    /// <summary>
    /// Seconds waited after sliding a panel out, both before deactivating it in ChangeStates and
    /// before rewriting the description in ProgressStateSlideInOut.
    /// </summary>
    public float TweenDuration;

    /// <summary>
    /// Maximum number of entries kept in ScoreLogItems; when the log is full, the oldest entry at
    /// index 0 is dropped before a new one is appended.
    /// </summary>
    public int ScoreLogItemSize;
    /// <summary>
    /// Lifetime in seconds given to a new or refreshed score log entry; zero or less makes entries
    /// stay until the log is cleared.
    /// </summary>
    public float ScoreLogItemDuration;

    public float RelicRewardDuration;

    /// <summary>
    /// Seconds the results panel counts down before the mission state is requested again; the
    /// countdown is paused while a toast is shown.
    /// </summary>
    public float CompleteMissionDuration;

    #endregion

    #region PRIVATE VARIABLES

    private TUUIConnectorClient m_ConnectorClient;
    private GameObject m_LocalUser;

    /// <summary>
    /// Assigned only at the end of ChangeStates, so during the slide-out wait it still holds the
    /// old state and Update keeps running that state's timers.
    /// </summary>
    private PublicMissionState m_CurrentState = PublicMissionState.NONE;
    /// <summary>
    /// Description last written to the progress label; InitNewMissionText compares incoming text
    /// against it to skip repeats.
    /// </summary>
    private string m_CurrentDescription;
    /// <summary>
    /// Reset to false by each of the three state events; the first differing description after that
    /// is written at once and sets it, and later ones are swapped in with a slide-out and slide-in.
    /// </summary>
    private bool m_SlideProgress = false;

    /// <summary>
    /// Marks rows whose fade-in tween has played, so DisplayScoreLog fades each row in once and
    /// UpdateScoreLog clears the flag when it fades the row out.
    /// </summary>
    private bool[] m_ScoreLogItemActive = new bool[4];

    private bool m_IncomingTimerActive = false;
    private float m_IncommingTimer;
    /// <summary>
    /// Whole second at which the last countdown tick played, so the tick sound fires once per
    /// second rather than once per frame.
    /// </summary>
    private float m_IncomingCounter;

    private bool m_ProgressTimerActive = false;
    private float m_ProgressTimer;

    private int m_TotalScore = 0;
    /// <summary>
    /// Score last written to the total label; UpdateInProgress writes the label only when
    /// m_TotalScore differs from it.
    /// </summary>
    private int m_LastTotalScore = 0;

    /// <summary>
    /// Updated only after both fades in ChangeMissionProgressStates finish, so it keeps the old
    /// value while a switch is running.
    /// </summary>
    private PublicMissionProgressState m_CurrentProgressState;

    private bool m_RelicRewardActive = false;
    private float m_RelicTimer;
    /// <summary>
    /// Sum of relic rewards received since the relic timer was last restarted; reset to zero when
    /// the timer runs out.
    /// </summary>
    private int m_RelicReward = 0;

    private bool m_CompleteTimerActive = false;

    /// <summary>
    /// True while a toast is shown; guards against replaying the same HUD fade and pauses
    /// UpdateComplete.
    /// </summary>
    private bool m_ToastPopupActive = false;

    private float m_CompleteTimer;

    /// <summary>
    /// Entries in arrival order, oldest first; entry i is shown in score log row i + 1.
    /// </summary>
    private List<ScoreLogItem> ScoreLogItems = new List<ScoreLogItem>();

    #endregion

    #region INTERNAL CLASSES

    /// <summary>
    /// One score log row: display name, accumulated score, seconds left, and whether those seconds
    /// are counted down at all.
    /// </summary>
    private class ScoreLogItem
    {
        public string name;
        public int amount;
        public float duration;
        public bool useDuration;

        public ScoreLogItem(string _name, int _amount, float _duration, bool _useDuration)
        {
            name = _name;
            amount = _amount;
            duration = _duration;
            useDuration = _useDuration;
        }
    }

    #endregion

    #region PUBLIC METHODS

    /// <summary>
    /// Registers every handler that OnDestroy later removes; the connector client is looked up once
    /// here, so if no local user exists yet it stays null and the state requests in OnPlayerSpawned
    /// are skipped.
    /// </summary>
    void Start()
    {
        EventDispatcher.instance.AddEventListener<TimeTillNextMissionEvent>(this, InitIncommingState);
        EventDispatcher.instance.AddEventListener<StartNextMissionEvent>(this, InitNewMission);
        EventDispatcher.instance.AddEventListener<UIRewardCompleteScreenShowEvent>(this, InitCompleteMission);
        EventDispatcher.instance.AddEventListener<PublicMissionScoreMessage>(this, UpdateMissionScore);
        EventDispatcher.instance.AddEventListener<PublicMissionRelicRewardMessage>(this, InProgressRelicReward);
        EventDispatcher.instance.AddEventListener<UIEventPublicMissionDisplayMessage>(this, InitNewMissionText);
        TUUIToastPopUp.UIToastPopupStateChange += ToastPopupStateChange;
        PlayerControlClient.OnPlayerSpawnedHandler += OnPlayerSpawned;
        m_LocalUser = IGameUI.GetLocalUser();
        if (m_LocalUser)
        {
            m_ConnectorClient = m_LocalUser.GetComponent<TUUIConnectorClient>();
        }
        for (int i = 0; i < 4; i++)
        {
            m_ScoreLogItemActive[i] = false;
        }
    }

    /// <summary>
    /// Only in the free roam ruleset, requests the current public mission state through the
    /// connector client once the player spawns.
    /// </summary>
    private void OnPlayerSpawned(bool participatingInPublicMission)
    {
        if (GameModeManager.Get().GameModeRuleset.rulesetId != WelreLia.GameModeRulesetId.FreeRoam) return;
        if (!m_ConnectorClient) return;
        m_ConnectorClient.RequestPublicMissionState();
    }

    public PublicMissionState ReturnCurrentState()
    {
        return m_CurrentState;
    }

    #endregion

    #region PRIVATE METHODS

    /// <summary>
    /// Fades the whole HUD out when a toast of any type other than none appears and back in when it
    /// returns to none; the flag turns repeated calls in the same direction into no-ops.
    /// </summary>
    private void ToastPopupStateChange(TUUIToastPopUp.ToastType velocityState)
    {
        if (velocityState == TUUIToastPopUp.ToastType.none && m_ToastPopupActive)
        {
            MainAlphaTween.Play(true);
            m_ToastPopupActive = false;
        }
        else if (velocityState != TUUIToastPopUp.ToastType.none && !m_ToastPopupActive)
        {
            MainAlphaTween.Play(false);
            m_ToastPopupActive = true;
        }
    }

    #region Networked Messages Received

    /// <summary>
    /// While a mission is in progress the countdown is ignored and only m_SlideProgress is reset.
    /// The seconds are truncated and formatted as mm:ss, e.g. 125.7 becomes 125 and shows "02:05";
    /// TimeSpan.Minutes drops whole hours, so 3700 shows "01:40".
    /// </summary>
    void InitIncommingState(TimeTillNextMissionEvent incommingMessage)
    {
        if (m_CurrentState != PublicMissionState.IN_PROGRESS)
        {
            m_IncommingTimer = incommingMessage.time;
            System.TimeSpan phaseTimePosRemaining = new System.TimeSpan(0, 0, (int)m_IncommingTimer);
            string phaseTimePosRemainingString = phaseTimePosRemaining.Minutes.ToString("D2") + ":" + phaseTimePosRemaining.Seconds.ToString("D2");
            TUUIDataStore.instance.SetValue<string>("UIHud.PublicMissions.MissionIncoming.Timer", phaseTimePosRemainingString.ToString());

            m_IncomingTimerActive = true;

            // Coroutines cannot start on an inactive GameObject; in that case the timer and label
            // are still set, but the panel and m_CurrentState stay unchanged, so Update does not
            // run this countdown.
            if (gameObject.activeSelf == true && gameObject.activeInHierarchy == true)
            {
                StartCoroutine(ChangeStates(PublicMissionState.INCOMMING));
            }
        }
        m_SlideProgress = false;
    }

    /// <summary>
    /// Sets the progress timer label, shows the main asset group and hides the relic group, records
    /// the total score, then switches to the in-progress panel.
    /// </summary>
    void InitNewMission(StartNextMissionEvent newMissionMessage)
    {
        m_ProgressTimer = newMissionMessage.timeTillEndMission;
        System.TimeSpan phaseTimeTillEndMission;
        phaseTimeTillEndMission = new System.TimeSpan(0, 0, (int)m_ProgressTimer);
        string phaseTimeTillEndMissionString;
        phaseTimeTillEndMissionString = phaseTimeTillEndMission.Minutes.ToString("D2") + ":" +
                                                                      phaseTimeTillEndMission.Seconds.ToString("D2");
        TUUIDataStore.instance.SetValue<string>("UIHud.PublicMissions.MissionProgress.Timer", phaseTimeTillEndMissionString);

        TUUIDataStore.instance.SetValue<bool>("UIHud.PublicMissions.MissionProgress.MainAssetsActive", true);
        TUUIDataStore.instance.SetValue<bool>("UIHud.PublicMissions.MissionProgress.RelicAssetsActive", false);
        // A description is taken from this event only while none is stored; nothing in this class
        // empties m_CurrentDescription, so afterwards new descriptions arrive only through
        // InitNewMissionText.
        if (StringExtensions.IsNullOrWhiteSpace(m_CurrentDescription))
        {
            TUUIDataStore.instance.SetValue<string>("UIHud.PublicMissions.MissionProgress.Description", TextManager.Text(newMissionMessage.missionDescription));
            m_CurrentDescription = TextManager.Text(newMissionMessage.missionDescription);
        }
        
        TUUIDataStore.instance.SetValue<string>("UIHud.PublicMissions.MissionProgress.TotalScore", newMissionMessage.totalScore.ToString());
        // Kept in the field as well as the label so later score messages add to this base;
        // UpdateInProgress then rewrites the label only when the value changes.
        m_TotalScore = newMissionMessage.totalScore;

        m_ProgressTimerActive = true;

        if (gameObject.activeSelf == true && gameObject.activeInHierarchy == true)
        {
            StartCoroutine(ChangeStates(PublicMissionState.IN_PROGRESS));
        }
        
        m_SlideProgress = false;
    }

    /// <summary>
    /// Ignores TextID.None and text equal to the current description. When the HUD is inactive and
    /// a slide would be needed, the text is dropped without being stored.
    /// </summary>
    void InitNewMissionText(UIEventPublicMissionDisplayMessage textMessage)
    {
        if (textMessage.missionDescription == TextID.None) return;
        string tempString;
        tempString = TextManager.Text(textMessage.missionDescription);
        if (m_CurrentDescription != tempString)
        {
            if (m_SlideProgress)
            {
                if (gameObject.activeSelf && gameObject.activeInHierarchy)
                {
                    StartCoroutine(ProgressStateSlideInOut(tempString));
                }
            }
            else
            {
                TUUIDataStore.instance.SetValue<string>("UIHud.PublicMissions.MissionProgress.Description", tempString);
                m_CurrentDescription = tempString;
                m_SlideProgress = true;
            }
        }
    }

    /// <summary>
    /// Fills at most eight result rows, one per name and score; example: with three names, rows 1
    /// to 3 get names and rows 4 to 8 are blanked. The title depends on whether the mission was
    /// completed or timed out, and the results countdown is restarted from CompleteMissionDuration.
    /// </summary>
    void InitCompleteMission(UIRewardCompleteScreenShowEvent completeMessage)
    {
        for (int i = 0; i < completeMessage.playernames.Length; i++)
        {
            if (i < 8)
            {
                TUUIDataStore.instance.SetValue<string>("UIHud.PublicMissions.MissionComplete.Player" + (i + 1) + ".PlayerName", completeMessage.playernames[i]);
            }
        }
        for (int i = 0; i < completeMessage.playerScore.Length; i++)
        {
            if (i < 8)
            {
                TUUIDataStore.instance.SetValue<string>("UIHud.PublicMissions.MissionComplete.Player" + (i + 1) + ".PlayerScore", completeMessage.playerScore[i]);
            }
        }
        // Blanks the rows after the last name so a shorter list does not leave names and scores
        // from an earlier result; with eight or more names this loop does not run.
        for (int i = completeMessage.playernames.Length; i < 8; i++)
        {
            TUUIDataStore.instance.SetValue<string>("UIHud.PublicMissions.MissionComplete.Player" + (i + 1) + ".PlayerName", string.Empty);
            TUUIDataStore.instance.SetValue<string>("UIHud.PublicMissions.MissionComplete.Player" + (i + 1) + ".PlayerScore", string.Empty);
        }
        TUUIDataStore.instance.SetValue<string>("UIHud.PublicMissions.MissionComplete.ObjectiveProgressNum", completeMessage.totalScore.ToString());
        if (completeMessage.missionComplete)
        {
            TUUIDataStore.instance.SetValue<string>("UIHud.PublicMission.MissionComplete.Title", TextManager.Text(TextID.ToastCompleteHeading));
        }
        else
        {
            TUUIDataStore.instance.SetValue<string>("UIHud.PublicMission.MissionComplete.Title", TextManager.Text(TextID.ToastTimeoutHeading));
        }
        m_CompleteTimer = CompleteMissionDuration;
        m_CompleteTimerActive = true;
        if (gameObject.activeSelf && gameObject.activeInHierarchy)
        {
            StartCoroutine(ChangeStates(TUUIPublicMission.PublicMissionState.COMPLETE));
        }
        
        m_SlideProgress = false;
    }

    /// <summary>
    /// Score messages outside the in-progress state only log a warning and are still added; the
    /// total label is refreshed by UpdateInProgress, which runs only in that state.
    /// </summary>
    void UpdateMissionScore(PublicMissionScoreMessage scoreMessage)
    {
        if (m_CurrentState != PublicMissionState.IN_PROGRESS)
        {
            Debug.LogWarning("Getting public mission updates when public mission is not in progress");
        }

        // Example: total 40, message amount 5; the total becomes 45 and the sender's log row gains
        // +5.
        m_TotalScore += scoreMessage.amount;
        AddToScoreLog(scoreMessage.viewID, scoreMessage.amount);
    }

    /// <summary>
    /// Each reward restarts the relic timer with the message duration instead of extending it and
    /// adds to the running reward, e.g. rewards of 2 then 3 before expiry show "+2" then "+5". The
    /// progress panel switches to its relic assets if the main ones are showing.
    /// </summary>
    void InProgressRelicReward(PublicMissionRelicRewardMessage relicRewardMessage)
    {
        m_RelicRewardActive = true;
        m_RelicTimer = relicRewardMessage.duration;
        m_RelicReward += relicRewardMessage.relicReward;
        RelicLabelTweenOut.Play(true);
        RelicLabelTweenIn.Play(true);

        if (m_CurrentProgressState == PublicMissionProgressState.main)
        {
            if (gameObject.activeSelf && gameObject.activeInHierarchy)
            {
                StartCoroutine(ChangeMissionProgressStates(false));
            }
        }
        TUUIDataStore.instance.SetValue<string>("UIHud.PublicMissions.MissionProgress.RelicsEarned", "+" + m_RelicReward.ToString());
    }

    #endregion

    #region HELPERS

    /// <summary>
    /// Score from a network view that cannot be found or has no GameObject is dropped. If the
    /// oldest entry, at index 0, belongs to the same display name, its amount grows and its
    /// lifetime restarts. Otherwise the oldest entry is dropped when the log is full, e.g. size 3
    /// holding A, B, C leaves B, C, D after D scores.
    /// </summary>
    private void AddToScoreLog(uLink.NetworkViewID viewID, int scoreAmount)
    {
        uLink.NetworkView view = uLink.NetworkView.Find(viewID);
        GameObject obj = (view != null) ? view.gameObject : null;
        if (obj)
        {
            string objName = GameObjectExtensions.GetComponentInParents<DisplayNameProviderClient>(obj, true).displayName.DisplayNamePlain;

            if (ScoreLogItems.Count > 0)
            {
                if (ScoreLogItems[0].name == objName)
                {
                    ScoreLogItems[0].amount += scoreAmount;
                    ScoreLogItems[0].duration = ScoreLogItemDuration;
                    DisplayScoreLog();
                    return;
                }
            }

            if (ScoreLogItems.Count >= ScoreLogItemSize)
            {
                ScoreLogItems.RemoveAt(0);
            }

            // Entries count down only when ScoreLogItemDuration is positive.
            ScoreLogItems.Add(new ScoreLogItem(objName, scoreAmount, ScoreLogItemDuration, (ScoreLogItemDuration > 0) ? true : false));
            DisplayScoreLog();
        }
    }

    /// <summary>
    /// Writes name and "+amount" for each row that has an entry and fades in each such row that is
    /// not yet visible; rows without an entry are left as they are.
    /// </summary>
    private void DisplayScoreLog()
    {
        for (int i = 0; i < ScoreLogItemSize; i++)
        {
            if (ScoreLogItems.Count > i)
            {
                TUUIDataStore.instance.SetValue<string>("UIHud.PublicMissions.MissionProgress.PlayerScoreLog.Player" + (i + 1).ToString() + ".name", ScoreLogItems[i].name);
                TUUIDataStore.instance.SetValue<string>("UIHud.PublicMissions.MissionProgress.PlayerScoreLog.Player" + (i + 1).ToString() + ".Score", "+" + ScoreLogItems[i].amount.ToString());

                if (!m_ScoreLogItemActive[i])
                {
                    PlayerScoreLogTweens[i].Play(true);
                    m_ScoreLogItemActive[i] = true;
                }
            }
        }
    }

    /// <summary>
    /// Blanks only the rows currently holding entries, then empties the list; the row fade flags
    /// are not touched.
    /// </summary>
    private void ClearScoreLog()
    {
        for (int i = 0; i < ScoreLogItems.Count; i++)
        {
            TUUIDataStore.instance.SetValue<string>("UIHud.PublicMissions.MissionProgress.PlayerScoreLog.Player" + (i + 1).ToString() + ".name", string.Empty);
            TUUIDataStore.instance.SetValue<string>("UIHud.PublicMissions.MissionProgress.PlayerScoreLog.Player" + (i + 1).ToString() + ".Score", string.Empty);
        }
        ScoreLogItems.Clear();
    }

    /// <summary>
    /// Does nothing when already in newState. Otherwise it slides the old panel out with a sound,
    /// waits TweenDuration, deactivates it and slides the new panel in.
    /// </summary>
    private IEnumerator ChangeStates(PublicMissionState newState)
    {
        if (m_CurrentState != newState)
        {
            GameObject oldObj = null;
            switch (m_CurrentState)
            {
                case TUUIPublicMission.PublicMissionState.INCOMMING:
                    MissionIncomingPosTween.Play(false);

                    AudioManager.PostEvent("GUI/PublicMissions/MissionInfo_Disappear", ActionType.PlaySound, null);

                    oldObj = MissionIncommingObj;
                    break;
                case TUUIPublicMission.PublicMissionState.IN_PROGRESS:
                    MissionProgressPosTween.Play(false);

                    AudioManager.PostEvent("GUI/PublicMissions/MissionInfo_Disappear", ActionType.PlaySound, null);
                    oldObj = MissionProgressObj;

                    // Leaving the in-progress state hides the score log, zeroes the running total
                    // and empties the log, so the next mission starts from a blank log and a zero
                    // total.
                    TUUIDataStore.instance.SetValue<bool>("UIHud.PublicMissions.MissionProgress.ScoreLogActive", false);
                    m_TotalScore = 0;
                    ClearScoreLog();
                    break;
                case TUUIPublicMission.PublicMissionState.COMPLETE:
                    MissionCompletePosTween.Play(false);
                    AudioManager.PostEvent("GUI/PublicMissions/MissionInfo_Disappear", ActionType.PlaySound, null);
                    oldObj = MissionCompleteObj;
                    break;
            }

            // Coming from NONE there is no old panel, so the new one slides in without waiting.
            if (oldObj != null)
            {
                yield return new WaitForSeconds(TweenDuration);
                oldObj.SetActive(false);
            }

            switch (newState)
            {
                case PublicMissionState.INCOMMING:
                    MissionIncomingPosTween.Play(true);
                    MissionIncommingObj.SetActive(true);

                    AudioManager.PostEvent("GUI/PublicMissions/MissionInfo_Appear", ActionType.PlaySound, null);

                    break;
                case PublicMissionState.IN_PROGRESS:
                    // If the relic assets were left visible, they fade back to the main assets as
                    // the progress panel returns.
                    if (m_CurrentProgressState == PublicMissionProgressState.relics)
                    {
                        StartCoroutine(ChangeMissionProgressStates(true));
                    }
                    MissionProgressPosTween.Play(true);
                    MissionProgressObj.SetActive(true);

                    AudioManager.PostEvent("GUI/PublicMissions/Start", ActionType.PlaySound, null);

                    TUUIDataStore.instance.SetValue<bool>("UIHud.PublicMissions.MissionProgress.ScoreLogActive", true);
                    break;
                case PublicMissionState.COMPLETE:
                    MissionCompletePosTween.Play(true);
                    MissionCompleteObj.SetActive(true);

                    AudioManager.PostEvent("GUI/PublicMissions/Complete", ActionType.PlaySound, null);

                    break;
            }
            m_CurrentState = newState;
        }
        yield return null;
    }

    /// <summary>
    /// Waits one second and then until the relic assets are hidden before sliding the current panel
    /// out and back in with the new description. In state NONE no panel is moved and the text is
    /// not written.
    /// </summary>
    private IEnumerator ProgressStateSlideInOut(string missionText)
    {
        yield return new WaitForSeconds(1f);
        // Wait until relic state isn't shown anymore
        while (m_CurrentProgressState == PublicMissionProgressState.relics)
        {
            yield return null;
        }

        TweenPosition posTween = null;
        switch (m_CurrentState)
        {
            case TUUIPublicMission.PublicMissionState.INCOMMING:
                posTween = MissionIncomingPosTween;
                break;
            case TUUIPublicMission.PublicMissionState.IN_PROGRESS:
                posTween = MissionProgressPosTween;
                break;
            case TUUIPublicMission.PublicMissionState.COMPLETE:
                posTween = MissionCompletePosTween;
                break;
        }
        if (posTween != null)
        {
            posTween.Play(false);
            // The description is swapped only after the slide-out, so the old text is never
            // visible while the panel is moving back in.
            yield return new WaitForSeconds(TweenDuration);

            TUUIDataStore.instance.SetValue<string>("UIHud.PublicMissions.MissionProgress.Description", missionText);
            m_CurrentDescription = missionText;
            posTween.Play(true);
        }
        yield return null;
    }

    /// <summary>
    /// Fades the visible asset group out, waits for that tween's duration, fades the other group in
    /// and waits again, then records the new progress state; e.g. two 0.3 s tweens delay the state
    /// change by 0.6 s.
    /// </summary>
    private IEnumerator ChangeMissionProgressStates(bool SetMainActive)
    {
        TweenAlpha progressAwayAssetTween;
        TweenAlpha progressInAssetTween;
        if (SetMainActive)
        {
            progressAwayAssetTween = MissionProgressRelicAssetTween;
            progressInAssetTween = MissionProgressMainAssetTween;
        }
        else
        {
            progressAwayAssetTween = MissionProgressMainAssetTween;
            progressInAssetTween = MissionProgressRelicAssetTween;
        }

        progressAwayAssetTween.Play(false);
        yield return new WaitForSeconds(progressAwayAssetTween.duration);

        progressInAssetTween.Play(true);
        yield return new WaitForSeconds(progressInAssetTween.duration);

        if (SetMainActive)
        {
            m_CurrentProgressState = PublicMissionProgressState.main;
        }
        else
        {
            m_CurrentProgressState = PublicMissionProgressState.relics;
        }
    }

    #endregion

    /// <summary>
    /// Removes every handler registered in Start so none of them stays registered after this
    /// component is destroyed.
    /// </summary>
    void OnDestroy()
    {
        PlayerControlClient.OnPlayerSpawnedHandler -= OnPlayerSpawned;
        TUUIToastPopUp.UIToastPopupStateChange -= ToastPopupStateChange;
        EventDispatcher.instance.RemoveEventListener<TimeTillNextMissionEvent>(InitIncommingState);
        EventDispatcher.instance.RemoveEventListener<StartNextMissionEvent>(InitNewMission);
        EventDispatcher.instance.RemoveEventListener<UIRewardCompleteScreenShowEvent>(InitCompleteMission);
        EventDispatcher.instance.RemoveEventListener<PublicMissionScoreMessage>(UpdateMissionScore);
        EventDispatcher.instance.RemoveEventListener<PublicMissionRelicRewardMessage>(InProgressRelicReward);
        EventDispatcher.instance.RemoveEventListener<UIEventPublicMissionDisplayMessage>(InitNewMissionText);
    }
    #endregion

    #region UPDATES
    /// <summary>
    /// Runs only the update methods for the current state; NONE does nothing.
    /// </summary>
    void Update()
    {
        switch (m_CurrentState)
        {
            case PublicMissionState.INCOMMING:
                UpdateIncoming();
                break;
            case PublicMissionState.IN_PROGRESS:
                UpdateInProgress();
                UpdateScoreLog();
                UpdateRelicReward();
                break;
            case PublicMissionState.COMPLETE:
                UpdateComplete();
                break;
        }
    }

    /// <summary>
    /// Counts down and re-formats the label each frame. Below six seconds a tick plays each time
    /// the truncated second changes, e.g. at 5, 4, 3, 2 and 1, and a distinct last tick when it
    /// reaches 0. At zero the timer is clamped and stops, and the panel stays until another event
    /// changes state.
    /// </summary>
    private void UpdateIncoming()
    {
        if (m_IncomingTimerActive)
        {
            m_IncommingTimer -= Time.deltaTime;
            System.TimeSpan phaseTimePosRemaining;
            phaseTimePosRemaining = new System.TimeSpan(0, 0, (int)m_IncommingTimer);
            string phaseTimePosRemainingString;
            phaseTimePosRemainingString = phaseTimePosRemaining.Minutes.ToString("D2") + ":" +
                                                                         phaseTimePosRemaining.Seconds.ToString("D2");
            TUUIDataStore.instance.SetValue<string>("UIHud.PublicMissions.MissionIncoming.Timer", phaseTimePosRemainingString.ToString());
            if (m_IncommingTimer <= 6f)
            {
                if ((int)m_IncommingTimer != m_IncomingCounter && (int)m_IncommingTimer != 0)
                {
                    AudioManager.PostEvent("GUI/PublicMissions/TimerTick", ActionType.PlaySound, null);
                    m_IncomingCounter = (int)m_IncommingTimer;
                }
                else if ((int)m_IncommingTimer != m_IncomingCounter && (int)m_IncommingTimer == 0)
                {
                    AudioManager.PostEvent("GUI/PublicMissions/TimerTickLast", ActionType.PlaySound, null);
                    m_IncomingCounter = (int)m_IncommingTimer;
                }
                
            }
            if (m_IncommingTimer <= 0)
            {
                m_IncommingTimer = 0;
                TUUIDataStore.instance.SetValue<string>("UIHud.PublicMissions.MissionIncoming.Timer", "00:00");
                m_IncomingTimerActive = false;
            }
        }
    }

    /// <summary>
    /// Counts the mission timer down to a clamped "00:00" like the incoming countdown, then
    /// refreshes the total score label only when the score changed.
    /// </summary>
    private void UpdateInProgress()
    {
        if (m_ProgressTimerActive)
        {
            m_ProgressTimer -= Time.deltaTime;
            System.TimeSpan phaseTimeLeft;
            phaseTimeLeft = new System.TimeSpan(0, 0, (int)m_ProgressTimer);
            string phaseTimeLeftString;
            phaseTimeLeftString = phaseTimeLeft.Minutes.ToString("D2") + ":" +
                                  phaseTimeLeft.Seconds.ToString("D2");
            TUUIDataStore.instance.SetValue<string>("UIHud.PublicMissions.MissionProgress.Timer", phaseTimeLeftString);
            if (m_ProgressTimer <= 0)
            {
                m_ProgressTimer = 0;
                m_ProgressTimerActive = false;
                TUUIDataStore.instance.SetValue<string>("UIHud.PublicMissions.MissionProgress.Timer", "00:00");
            }
        }

        if (m_TotalScore != m_LastTotalScore)
        {
            TUUIDataStore.instance.SetValue<string>("UIHud.PublicMissions.MissionProgress.TotalScore", m_TotalScore.ToString());
            m_LastTotalScore = m_TotalScore;
        }
    }

    /// <summary>
    /// Counts down only while no toast is shown; on expiry it requests the mission state once,
    /// leaving the results panel visible until an event changes the state.
    /// </summary>
    private void UpdateComplete()
    {
        if (m_CompleteTimerActive && !m_ToastPopupActive)
        {
            m_CompleteTimer -= Time.deltaTime;

            if (m_CompleteTimer <= 0)
            {
                m_CompleteTimer = 0;

                m_CompleteTimerActive = false;
                if (m_LocalUser != null)
                {
                    m_ConnectorClient.RequestPublicMissionState();
                }
            }
        }
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not skip the entry that moves into the freed index. After a
    /// removal the entries shift up, so the row faded out is the one past the new end; example:
    /// three entries where entry 0 expires leaves two, fades out row 3, and redraws rows 1 and 2
    /// with the former entries 1 and 2.
    /// </summary>
    void UpdateScoreLog()
    {
        for (int i = ScoreLogItems.Count - 1; i >= 0; i--)
        {
            if (ScoreLogItems[i].useDuration)
            {
                ScoreLogItems[i].duration -= Time.deltaTime;

                if (ScoreLogItems[i].duration < 0.0f)
                {
                    ScoreLogItems.RemoveAt(i);

                    PlayerScoreLogTweens[ScoreLogItems.Count].Play(false);
                    m_ScoreLogItemActive[ScoreLogItems.Count] = false;
                    DisplayScoreLog();
                }
            }
        }
    }

    /// <summary>
    /// When the relic timer runs out, the accumulated reward is reset and the progress panel fades
    /// back to its main assets; the "+N" label keeps its last text until the next reward overwrites
    /// it.
    /// </summary>
    void UpdateRelicReward()
    {
        if (m_RelicRewardActive)
        {
            m_RelicTimer -= Time.deltaTime;
            if (m_RelicTimer <= 0f)
            {
                m_RelicRewardActive = false;
                m_RelicReward = 0;
                m_RelicTimer = 0;
                if (gameObject.activeSelf && gameObject.activeInHierarchy)
                {
                    StartCoroutine(ChangeMissionProgressStates(true));
                }
            }
        }
    }

    #endregion
}

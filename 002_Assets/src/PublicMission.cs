/*
 * Presents a networked public mission on the client. On network instantiation it reads per-faction
 * mission texts, mentor actors, sample audio bundle names and an icon index from the view's
 * initial data. It then loads the bundle for the local player's faction and shows the opening
 * message. Later RPCs display or hide messages, report score changes and show the results screen,
 * either by dispatching UI events or by driving the mentor panel through coroutines. The last
 * tooltip text for each faction is kept so it can be shown again after the player spawns or closes
 * the hangar; opening the hangar hides the messages. Static helpers read the PublicMissionTable
 * resource to list mission names, mission templates and building names.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Logging;
using Assets.Scripts.Game.Events.Systems;

public class PublicMission : uLink.MonoBehaviour
{
    /// <summary>
    /// Bit flags that can be combined; Default is Single | Scattered, which is 3.
    /// </summary>
    [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
    public enum Flags
    {
        Single      = 1<<0,
        Scattered   = 1<<1,
        UseSpawnSpot= 1<<2,
        
        Default     = Single | Scattered
    }

    public enum ScoreType
    {
        Energon = 0,
        NPCKills,
        NPCDamage,
    }

    public enum State
    {
        Running = 0,
        Timeout,
        Complete,
    }

    public enum MissionType
    {
        TerrorconFight = 0,
        FactionNpcFight,
        Collect,
        Destroy,
        Healing,
        Multiple,
        Unassigned,
    }

    private const float requestRetryDelay = 2f;

    public MissionType missionType = MissionType.Unassigned;
    public Flags flags = Flags.Default;
    [Range(1, 32)]
    public int scatteredMinInstances = 1;
    [HideInInspector]
    public int scatteredMaxInstances = 10;
    [Range(0.0f, 4.0f)]
    public float scatteredInstancesScale = 1;
    public float radius = 50;
    public float missionTimeout = 1200;
    public ScoreType scoreType = ScoreType.Energon;
    public List<TextID> autobotMissionTextSingle;
    public List<TextID> autobotMissionTextScattered;
    public List<TextID> decepticonMissionTextSingle;
    public List<TextID> decepticonMissionTextScattered;
    public List<TextID> autobotIntroductionPrimaryNotificationSingle;
    public List<TextID> autobotIntroductionPrimaryNotificationScattered;
    public List<TextID> decepticonIntroductionPrimaryNotificationSingle;
    public List<TextID> decepticonIntroductionPrimaryNotificationScattered;
    public UITutorialMentor.Actor autobotNotificationMentorBotSingle = UITutorialMentor.Actor.Wheeljack;
    public UITutorialMentor.Actor autobotNotificationMentorBotScattered = UITutorialMentor.Actor.Wheeljack;
    public UITutorialMentor.Actor decepticonNotificationMentorBotSingle = UITutorialMentor.Actor.Ratchet_Knockout;
    public UITutorialMentor.Actor decepticonNotificationMentorBotScattered = UITutorialMentor.Actor.Ratchet_Knockout;
    public TextID toastScoreboardCompleteTitle = TextID.ToastCompleteHeading;
    public TextID toastScoreboardTimeoutTitle = TextID.ToastTimeoutHeading;
    public TextID toastScoreboardMidgameTitle = TextID.ToastScoresHeading;
    public TextID toastScoreboardObjectiveComplete = TextID.ToastObjectiveComplete;

    public string autobotSampleBundle;
    public string decepticonSampleBundle;
    public int iconIdx;

    PublicMissionArea usingArea;

    static float requestRetryTime;

    /// <summary>
    /// Last per-faction tooltip texts, replayed by ShowLastMessage; while both are Unassigned,
    /// nothing is replayed.
    /// </summary>
    private TextID lastAutobotText = TextID.Unassigned;
    private TextID lastDecepticonText = TextID.Unassigned;
    /// <summary>
    /// Static, so it is shared by every PublicMission, and HideMessage on any instance clears the
    /// same tooltip.
    /// </summary>
    static TutorialInstructionData displayedTooltip = null;

    /// <summary>
    /// Each subscription made here is removed in OnDisable, so a disabled mission receives no
    /// further hangar or spawn callbacks.
    /// </summary>
    void OnEnable()
    {
        EventDispatcher.instance.AddEventListener<UIHangar.TUUIEvent_HangarOpened>(this, OnHangarOpened);
        EventDispatcher.instance.AddEventListener<UIHangar.TUUIEvent_HangarClosed>(this, OnHangarClosed);
        PlayerControlClient.OnPlayerSpawnedHandler += OnPlayerSpawned;
    }

    void OnDisable()
    {
        EventDispatcher.instance.RemoveEventListener<UIHangar.TUUIEvent_HangarOpened>(OnHangarOpened);
        EventDispatcher.instance.RemoveEventListener<UIHangar.TUUIEvent_HangarClosed>(OnHangarClosed);
        PlayerControlClient.OnPlayerSpawnedHandler -= OnPlayerSpawned;
    }

    void OnPlayerSpawned(bool inCapture)
    {
        // Re-shows the stored tooltip text after the local player spawns.
        ShowLastMessage();
    }

    public void uLink_OnNetworkInstantiate( uLink.NetworkMessageInfo info)
    {
        Logger.Info(GameLog.PUBLIC__MISSIONS, "PUBLIC MISSION - OnNetworkInstantiate viewId=" + this.networkView.viewID.id + " timeStamp(secs)=" + info.timestamp + " netTime(secs)=" + uLink.Network.time + " time(secs)=" + Time.time);

        TextID autoText = TextID.Unassigned;
        TextID decepText = TextID.Unassigned;
        UITutorialMentor.Actor autoActor = UITutorialMentor.Actor.Wheeljack;
        UITutorialMentor.Actor decepActor = UITutorialMentor.Actor.Ratchet_Knockout;

        TextID autoTextSingle = TextID.Unassigned;
        TextID decepTextSingle = TextID.Unassigned;

        // The reads must follow the sender's write order: two text IDs, two actors, two single
        // text IDs, two bundle names, then the icon index.
        info.networkView.initialData.TryRead<TextID>(out autoText);
        info.networkView.initialData.TryRead<TextID>(out decepText);
        info.networkView.initialData.TryRead<UITutorialMentor.Actor>(out autoActor);
        info.networkView.initialData.TryRead<UITutorialMentor.Actor>(out decepActor);
        info.networkView.initialData.TryRead<TextID>(out autoTextSingle);
        info.networkView.initialData.TryRead<TextID>(out decepTextSingle);
        info.networkView.initialData.TryRead<string>(out autobotSampleBundle);
        info.networkView.initialData.TryRead<string>(out decepticonSampleBundle);
        info.networkView.initialData.TryRead<int>(out iconIdx);
        
        // Any faction other than Autobot, including an unknown one, falls back to the Decepticon
        // bundle.
        string sampleBundle = decepticonSampleBundle; 
        if(RegistrySingleton<NetworkUserSingleton>.instance.GetFaction(true) == Faction.AUTOBOT )
        {
            sampleBundle = autobotSampleBundle;
        }

        // A null or blank bundle name adds no audio component.
        if (!StringExtensions.IsNullOrWhiteSpace(sampleBundle))
        {
            AddAudioBundle(sampleBundle);
        }

        DisplayMessage(autoText, autoActor, autoTextSingle, decepText, decepActor, decepTextSingle);
    }

    void AddAudioBundle(string bundleName)
    {
        // Each call adds a new AudioRequire component to this object.
        AudioRequire bundleRequire = gameObject.AddComponent<AudioRequire>();
        bundleRequire.BundleName = bundleName;
    }
    
   
    public Vector2 Location
    {
        get;
        set;
    }

    /// <summary>
    /// A Player-tagged parent takes priority over the object itself, so a child collider under a
    /// player root resolves to the root. The result is dropped when it has no NetPlayerClient.
    /// </summary>
    GameObject GetPlayerGameObject(GameObject go)
    {
        GameObject res = null;

        if (go.CompareTag("Player"))
        {
            res = go;
        }

        if (go.transform.parent &&
            go.transform.parent.gameObject.CompareTag("Player"))
        {
            res = go.transform.parent.gameObject;
        }

        if (res && res.GetComponent<NetPlayerClient>() == null)
        {
            res = null;
        }

        return res;
    }

    /// <summary>
    /// True if any bit in the mask is set. With Default (3), TstFlag(UseSpawnSpot) gives 3 &amp; 4
    /// = 0, so false, while TstFlag(Single | UseSpawnSpot) gives true.
    /// </summary>
    public bool TstFlag(Flags mask)
    {
        return 0 != (flags & mask);
    }

    /// <summary>
    /// Each static helper loads the table resource again and converts its entries with the explicit
    /// string cast on ResourceObject.
    /// </summary>
    public static string[] GetMissionNames()
    {
        PublicMissionTable table = (PublicMissionTable)Resources.Load("PublicMissionTable");

        return Array.ConvertAll(table.publicMissions, new Converter<ResourceObject, string>(GetMissionName));
    }

    public static PublicMission[] GetMissionTemplates()
    {
        PublicMissionTable table = (PublicMissionTable)Resources.Load("PublicMissionTable");
        return Array.ConvertAll(table.publicMissions, new Converter<ResourceObject, PublicMission>(GetMissionComponent));
    }

    public static string[] GetBuildingNames()
    {
        PublicMissionTable table = (PublicMissionTable)Resources.Load("PublicMissionTable");

        return Array.ConvertAll(table.publicMissionBuildings, new Converter<ResourceObject, string>(GetBuildingName));
    }

    /// <summary>
    /// An entry that does not resolve to a GameObject is logged and becomes a null slot, so the
    /// returned array keeps the table's length.
    /// </summary>
    static PublicMission GetMissionComponent(ResourceObject resourceObject)
    {
        if (resourceObject == null)
            return null;

        GameObject go = (GameObject)(UnityEngine.Object)resourceObject;

        if (go == null)
        {
            Logger.Error(GameLog.PUBLIC__MISSIONS, "Can't find mission " + (string)resourceObject + " in resources folder but it is in the PublicMissionTable");
            return null;
        }
        return go.GetComponent<PublicMission>();
    }

    static string GetMissionName(ResourceObject resourceObject)
    {
        return (string)resourceObject;
    }

    static string GetBuildingName(ResourceObject resourceObject)
    {
        return (string)resourceObject;
    }

    /// <summary>
    /// Packs the parallel per-player arrays into one public-mission toast, flagged single-instance,
    /// and dispatches it.
    /// </summary>
    void QueueToastPrefab(int iconIndex, int bonus, string title, int playerIdx, string[] names,
                          string[] scores, string[] times, Faction[] factions)
    {
        TUEventMissionToastPopup toast = new TUEventMissionToastPopup();
        toast.toastType = TUUIToastPopUp.ToastType.PublicMission;
        toast.iconIdx = iconIndex;
        toast.title = title;
        toast.playerIdx = playerIdx;
        toast.names = names;
        toast.scores = scores;
        toast.times = times;
        toast.factions = factions;
        toast.singleInstance = true;
        EventDispatcher.instance.DispatchEvent(toast, true);
    }
    
    [RPC]
    void Result(State state, bool complete, int totBonus, int numPlayers, string[] names, 
                int[] scores, float[] times, int[] fations)
    {
        // The scores array sets the player order; for example [10, 25] gives "10", "25" and a
        // total of 35.
        string[] scorestr = new string[scores.Length];
        int totScore = 0;
        for (int s=0; s < scores.Length; s++) 
        {
            scorestr[s] = string.Format("{0}", scores[s]);
            totScore += scores[s];
        }

        string[] timestr = new string[times.Length];
        for (int t=0; t < times.Length; t++)
        {
            // A zero time is shown as an empty string instead of "00:00:00".
            if (times[t] == 0.0f) 
            {
                timestr[t] = string.Empty;
                continue;
            }
            // Minutes, seconds and hundredths are each rounded to two digits; 125.25 seconds
            // becomes "02:05:25".
            timestr[t] = string.Format("{0:00}:{1:00}:{2:00}", (times[t]/60), (times[t]%60), (times[t]*100%100));
        }
		
		// The RPC sends factions as ints, which are cast back to the enum one by one.
		Faction[] factions = new Faction[ fations.Length ];
		for(int i = 0; i < fations.Length; ++i)
			factions[i] = (Faction)fations[i];
        
        UIRewardCompleteScreenShowEvent showEvent = new UIRewardCompleteScreenShowEvent();
        showEvent.totalScore = totScore;
        showEvent.playernames = names;
        showEvent.playerScore = scorestr;
        showEvent.missionComplete = complete;
        EventDispatcher.instance.DispatchEvent(showEvent, true);
    }

    /// <summary>
    /// Groups both parts of a message so they can be passed as the single coroutine argument;
    /// mentorHead stays null when there is no mentor text.
    /// </summary>
    class MessageText
    {
        public MentorDialogueData mentorHead;
        public TutorialInstructionData tooltipMessage;
    }

    [RPC]
    void DisplayMessage( TextID autoID, UITutorialMentor.Actor autoActor, TextID autoTextSingle, TextID decepID, UITutorialMentor.Actor decepActor, TextID decepTextSingle) 
    {
        // Stored before the hangar check, so a message suppressed now can still be replayed when
        // the hangar closes.
        lastAutobotText = autoTextSingle;
        lastDecepticonText = decepTextSingle;

        if (IGameUI.IsHangarOpen()) 
        {
            return; //don't show messages in hangar
        }

        TextID showTextId = TextID.Unassigned;
        UITutorialMentor.Actor actor = UITutorialMentor.Actor.Unassigned;
        TextID tooltipText = TextID.Unassigned;

        // When the player is neither Autobot nor Decepticon, every selection stays Unassigned, and
        // only the tooltip and the event go ahead, with an Unassigned text.
        Faction playerFaction = RegistrySingleton<NetworkUserSingleton>.instance.GetFaction(true);
        if ( playerFaction == Faction.AUTOBOT )
        {
            showTextId = autoID;
            actor = autoActor;
            tooltipText = autoTextSingle;        
        } 
        else if ( playerFaction == Faction.DECEPTICON )
        {
            showTextId = decepID;
            actor = decepActor;
            tooltipText = decepTextSingle;        
        }
        
        MessageText text = new MessageText();
        
        if(showTextId != TextID.Unassigned)
        {
            // Cancels a pending 30-second hide so the earlier timer cannot cut the new mentor text
            // short.
            StopCoroutine("HideMentorText");

            text.mentorHead = new MentorDialogueData();
            // The text ID is already chosen for the player's faction, so both faction fields get
            // the same ID.
            text.mentorHead.dialogueLetterboxActions = new MentorDialogueData.DialogueLetterboxAction[1] {
                    new MentorDialogueData.DialogueLetterboxAction
                    {
                        actor = actor,
                        autobotTextId = showTextId,
                        decepticonTextId = showTextId,
                        extraDuration = 5,
                    }
                };
        }
        
        text.tooltipMessage = new TutorialInstructionData();
        text.tooltipMessage.graphicType = TutorialInstructionData.GraphicType.None;
        text.tooltipMessage.textId = tooltipText;
        text.tooltipMessage.priority = TutorialInstructionData.Priority.Normal;
        text.tooltipMessage.popupType = TutorialInstructionData.PopupType.ClosedByScript;
        text.tooltipMessage.fontSize = 20;

        // Started and stopped by name, because StopCoroutine by string only stops coroutines
        // started that way; this keeps one dialog coroutine per mission.
        StopCoroutine("ShowDialogInternal");

        StartCoroutine("ShowDialogInternal", text);

        UIEventPublicMissionDisplayMessage ev = new UIEventPublicMissionDisplayMessage();
        // The event carries the faction-specific tooltip text ID, which may be Unassigned.
        ev.missionDescription = text.tooltipMessage.textId;
        EventDispatcher.instance.DispatchEvent(ev, true);
    }

    [RPC]
    void HideMessage()
    {
        // Does nothing when no tooltip is recorded, so repeated calls are harmless.
        if (displayedTooltip != null)
        {
            UITutorialInstruction.Instance.HideInstruction(displayedTooltip);
            displayedTooltip = null;
        }
    }

    void ShowLastMessage()
    {
        if (lastAutobotText != TextID.Unassigned ||
            lastDecepticonText != TextID.Unassigned)
        {
            // The mentor arguments are Unassigned, so no mentor dialogue is built and only the
            // tooltip text and event are replayed; the stored texts are written back unchanged.
            DisplayMessage(TextID.Unassigned, 
                            UITutorialMentor.Actor.Unassigned, 
                            lastAutobotText, 
                            TextID.Unassigned, 
                            UITutorialMentor.Actor.Unassigned, 
                            lastDecepticonText);
        }
    }

    [RPC]
    private void UpdateScore(uLink.NetworkViewID viewID, int amount)
    {
        // Forwards the score change as a UI event keyed by the scoring object's view ID.
        PublicMissionScoreMessage feedback = new PublicMissionScoreMessage();
        feedback.amount = amount;
        feedback.viewID = viewID;
        EventDispatcher.instance.DispatchEvent(feedback, true);
    }

    private IEnumerator ShowDialogInternal(MessageText messageText)
    {
        // Waits one frame at a time until the mentor panel singleton exists.
        while (UITutorialMentorPanels.Instance == null)
            yield return 0;

        // The dialogue is added only when the actor and both text IDs are set, which skips the
        // replays from ShowLastMessage.
        if (messageText.mentorHead != null &&
            messageText.mentorHead.dialogueLetterboxActions[0].actor != UITutorialMentor.Actor.Unassigned &&
            messageText.mentorHead.dialogueLetterboxActions[0].autobotTextId != TextID.Unassigned &&
            messageText.mentorHead.dialogueLetterboxActions[0].decepticonTextId != TextID.Unassigned)
        {
            UITutorialMentorPanels.Instance.AddDialogue(messageText.mentorHead);
        }

        // The hide is scheduled 30 seconds later whether or not a dialogue was added.
        StartCoroutine("HideMentorText", 30f);
    }

    IEnumerator HideMentorText(float delay)
    {
        yield return new WaitForSeconds(delay);

        // The panel may have been destroyed during the delay.
        if (UITutorialMentorPanels.Instance)
        {
            UITutorialMentorPanels.Instance.HideMentorText();
        }
    }

    void OnHangarOpened(UIHangar.TUUIEvent_HangarOpened ev)
    {
        HideMessage();

        // Replaces any pending 30-second hide with one of zero delay, which hides the mentor text
        // after a frame.
        StopCoroutine("HideMentorText");
        StartCoroutine("HideMentorText", 0f);
    }

    void OnHangarClosed(UIHangar.TUUIEvent_HangarClosed ev)
    {
        // Closing the hangar replays the tooltip that was suppressed or hidden while it was open.
        ShowLastMessage();
    }
}

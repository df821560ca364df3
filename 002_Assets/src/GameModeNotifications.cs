/*
 * Turns game mode announcements received over the network into mentor dialogue lines or voice-only
 * events for the local player, and loads the audio bundles those announcements need.
 * SetRulesetForNotifications swaps the audio bundle components for the ruleset and the client's
 * faction. The GameModeNotification RPC filters each message by faction, repeated type and a
 * five-second throttle. It then either hands the message straight to the mentor panel or queues
 * it. Queued messages wait until ShowDelayedMentorDialogues is set; Update then releases them one
 * at a time and switches itself off once all have played.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Logging;
using UnityEngine;

public class GameModeNotifications : uLink.MonoBehaviour
{
    /// <summary>
    /// Inspector entry pairing a set of game mode rulesets with the bundle names to load for each
    /// faction.
    /// </summary>
    [Serializable]
    public class AudioBundleData
    {
        public WelreLia.GameModeRulesetId[]    m_AppliesToGameModes;
        public string[]                      m_AutobotBundles;
        public string[]                      m_DecepticonBundles;
    }
    public AudioBundleData[] m_AudioBundles;

    /// <summary>
    /// AudioRequire components added for the current ruleset, kept so the next ruleset change can
    /// destroy them.
    /// </summary>
    private List<AudioRequire> m_AudioRequireList = new List<AudioRequire>();

    public enum NotificationType
    {
        RoundIntro,
        TeamWinning,
        TeamLosing,
        TimeRunningOut,
        TeamWon,
        TeamLost,
        Draw,
        NemesisAcquired,
        NemesisKilled,
        KillingSpree,
        GuestBotDeployed,
        NewMeteorIncoming,
        MeteorTimedOut,
        ShipIncoming,
        CapturingPointA,
        ContestedPointA,
        CapturedPointA,
        NeutralisedPoint,
        EnemyBarrier50Percent,
        EnemyBarrierDestroyed,
        TeamBarrier50Percent,
        TeamBarrierDestroyed,
        PhotonCannonOffline,
        MoveToNextArea,
        ObjectiveComplete,
        DrainShield,
        DestroyTerrorcons,
        MiniBoss,
        ShieldGenerators,
        Boss,
        Victory,
        CapturingPointB,
        ContestedPointB,
        CapturedPointB,
        CapturingPointC,
        ContestedPointC,
        CapturedPointC,
    }
    /// <summary>
    /// Destroys the previous ruleset's bundle components first, so calling this again replaces
    /// rather than adds. Each entry that lists the ruleset contributes its bundles for the client's
    /// faction, so two matching entries load both sets.
    /// </summary>
    public void SetRulesetForNotifications(WelreLia.GameModeRulesetId a_gameModeRulesetId)
    {
        for (int j = 0; j < m_AudioRequireList.Count; ++j)
        {
            UnityEngine.Object.Destroy(m_AudioRequireList[j]);
        }
        m_AudioRequireList.Clear();

        Faction clientsFaction = IGameUI.GetFactionClient();

        if (m_AudioBundles == null)
        {
            return;
        }

        for (int i = 0; i < m_AudioBundles.Length; ++i)
        {
            bool hasRuleset = false;
            for (int k = 0; k < m_AudioBundles[i].m_AppliesToGameModes.Length; k++)
            {
                if (m_AudioBundles[i].m_AppliesToGameModes[k] == a_gameModeRulesetId)
                {
                    hasRuleset = true;
                    break;
                }
            }

            if (hasRuleset == true)
            {
                switch (clientsFaction)
                {
                    case Faction.AUTOBOT:
                        {
                            AddAudioBundles(m_AudioBundles[i].m_AutobotBundles);
                        }
                        break;
                    case Faction.DECEPTICON:
                        {
                            AddAudioBundles(m_AudioBundles[i].m_DecepticonBundles);
                        }
                        break;
                    // An unknown faction returns at the first matching entry, so no bundles are
                    // loaded for this ruleset.
                    default:
                        {
                            //unknown faction don't load any bundles
                            Logger.Info(GameLog.GAME_MODE, "GameModeNotifications > SetRulesetForNotifications: faction is unknown, so no audio bundels needed");
                        }
                        return;
                }
            }
        }
    }

    /// <summary>
    /// Adds one AudioRequire component per bundle name on this GameObject; a null array adds
    /// nothing.
    /// </summary>
    private void AddAudioBundles(string[] a_bundle)
    {
        if (a_bundle == null)
        {
            return;
        }

        for (int i = 0; i < a_bundle.Length; ++i)
        {
            AudioRequire audioRequire = gameObject.AddComponent<AudioRequire>();
            if (audioRequire == null)
            {
                continue;
            }
            audioRequire.BundleName = a_bundle[i];
            m_AudioRequireList.Add(audioRequire);
        }
    }

    /// <summary>
    /// Minimum number of seconds between accepted notifications, measured with Time.time.
    /// </summary>
    private const float TIME_BETWEEN_MESSAGE = 5.0f;

    private bool m_showDelayedMentorDialogues = false;
    /// <summary>
    /// Starts at 0, so every notification is dropped by the throttle while Time.time is below 5.
    /// </summary>
    private float m_timeOfLastNotification = 0f;
    /// <summary>
    /// -1 matches no NotificationType, so the first notification of any type passes the repeat
    /// check.
    /// </summary>
    private int m_lastTypePlayed = -1;
    private List<MentorDialogueData> m_delayedMentorDialogues = new List<MentorDialogueData>();

    /// <summary>
    /// Set from outside; Update releases queued dialogues only while this is true.
    /// </summary>
    public bool ShowDelayedMentorDialogues { get; set; }

    /// <summary>
    /// Plays queued delayed dialogues once enabled. An entry that reaches the loop while a mentor
    /// panel is busy, or while no panel exists, stays queued and is retried on a later frame.
    /// </summary>
    void Update()
    {
        if (ShowDelayedMentorDialogues == true)
        {
            if (m_delayedMentorDialogues != null && m_delayedMentorDialogues.Count > 0)
            {
                for (int i = 0; i < m_delayedMentorDialogues.Count; ++i)
                {
                    MentorDialogueData dialogueData = m_delayedMentorDialogues[i];
                    if (dialogueData.hasPlayed == true)
                    {
                        continue;
                    }
                    // The break below ends the loop at the first unplayed entry whether or not
                    // that entry played. At most one queued dialogue starts per frame, and queue
                    // order is kept.
                    if (UITutorialMentorPanels.Instance && !UITutorialMentorPanels.Instance.IsPlaying())
                    {
                        if (dialogueData.dialogueLetterboxActions[0].onlyVoice == true)
                        {
                            string voiceEventToPlay = string.Empty;
                            // Any faction other than Autobot, unknown included, uses the
                            // Decepticon text for the voice event.
                            if (IGameUI.GetFactionClient() == Faction.AUTOBOT)
                            {
                                voiceEventToPlay = TextManager.Voice(dialogueData.dialogueLetterboxActions[0].autobotTextId);
                            }
                            else
                            {
                                voiceEventToPlay = TextManager.Voice(dialogueData.dialogueLetterboxActions[0].decepticonTextId);
                            }

							if (!voiceEventToPlay.IsNullOrWhiteSpace())
                            {
                                AudioManager.PostEvent(voiceEventToPlay, gameObject, null);
                            }
                        }
                        else
                        {
                            UITutorialMentorPanels.Instance.AddDialogue(dialogueData, 0, null);
                        }
                        dialogueData.hasPlayed = true;
                    }
                    break;
                }
            }

            // All is also true for an empty queue, so enabling the flag with nothing queued turns
            // it straight back off.
            if (m_delayedMentorDialogues.All(a => a.hasPlayed == true))
            {
                ShowDelayedMentorDialogues = false;
                m_delayedMentorDialogues.Clear();
            }
        }
    }

    /// <summary>
    /// Receives an announcement; a_faction of UNKNOWN reaches every client, and any other faction
    /// reaches only clients on that faction. The checks run in order, and each drop is silent
    /// except for the log when the panel is missing.
    /// </summary>
    [RPC]
    private void GameModeNotification(TextID a_uiAutobotTextID, TextID a_messageDecepticonTextID, Faction a_faction, string a_insert, bool a_delayed, NotificationType a_type, UITutorialMentor.Actor a_actor, bool onlyVoice)
    {
        if (UITutorialMentorPanels.Instance == null)
        {
            Logger.Info(GameLog.GAME_MODE, "GameModeNotifications GameModeNotification UITutorialMentorPanels.Instance is null, can't display anything.");
            return;
        }

        if (a_faction != Faction.UNKNOWN && a_faction != IGameUI.GetFactionClient())
        {
            return;
        }

        // A message of the same type as the last accepted one is dropped however much time has
        // passed, until a message of a different type is accepted.
        if (m_lastTypePlayed == (int)a_type)
        {
            return;
        }

        // Example: after a message is accepted at 10 seconds, one at 14 is dropped and one at 15
        // passes, since 10 + 5 is not greater than 15.
        if ((m_timeOfLastNotification + TIME_BETWEEN_MESSAGE) > Time.time)
        {
            return;
        }

        // An empty insert becomes null in the dialogue's single insert slot.
        if (a_insert.Equals(string.Empty))
        {
            a_insert = null;
        }

        MentorDialogueData dialogue = new MentorDialogueData();
        dialogue.dialogueLetterboxActions = new MentorDialogueData.DialogueLetterboxAction[1];
        dialogue.dialogueLetterboxActions[0] = new MentorDialogueData.DialogueLetterboxAction();
        dialogue.dialogueLetterboxActions[0].actor = a_actor;
        dialogue.dialogueLetterboxActions[0].autobotTextId = a_uiAutobotTextID;
        dialogue.dialogueLetterboxActions[0].decepticonTextId = a_messageDecepticonTextID;
        dialogue.dialogueLetterboxActions[0].inserts = new string[1];
        dialogue.dialogueLetterboxActions[0].inserts[0] = a_insert;
        dialogue.dialogueLetterboxActions[0].onlyVoice = onlyVoice;

        // Recorded before the delayed branch, so queued messages also count toward the throttle
        // and the repeat check.
        m_timeOfLastNotification = Time.time;
        m_lastTypePlayed = (int)a_type;

        if (a_delayed == true)
        {
            m_delayedMentorDialogues.Add(dialogue);
        }
        else
        {
            UITutorialMentorPanels.Instance.AddDialogue(dialogue, 0, null);
        }
    }
}

/*
 * Shows an on-screen award notification when the network reports a notable player moment through
 * the ReportMoment RPC. Each report is looked up in the item database by moment ID. It is then
 * filtered so the local client only sees moments it is allowed to see, and turned into an icon,
 * text and an optional value for IGameUI. The local client's network view ID is cached, cleared by
 * StartMatch and resolved again lazily on the next report. Player names for two-player moments
 * come from a GameModePlayerStatsManager on the same GameObject, fetched once at Start.
 */
using Logging;
using UnityEngine;

public class ChampagneMoment : uLink.MonoBehaviour
{
    /// <summary>
    /// Found at Start on the same GameObject; only the Saviour, Domination and Revenge texts read
    /// names through it.
    /// </summary>
    GameModePlayerStatsManager m_PlayerStatsManager = null;
    /// <summary>
    /// View ID of the local player's network user, compared against the earner and target of each
    /// moment to decide who sees it; unassigned means not yet resolved.
    /// </summary>
    uLink.NetworkViewID m_LocalClientViewID = uLink.NetworkViewID.unassigned;

    private void _Start()
    {
        // No owner user may exist yet at Start; ReportMoment retries the lookup whenever this ID
        // is still unassigned.
        if (RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser != null)
        {
            NetworkUserClient networkUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
            m_LocalClientViewID = uLink.NetworkView.Get(networkUser).viewID;
        }
        m_PlayerStatsManager = GetComponent<GameModePlayerStatsManager>();
        if (m_PlayerStatsManager == null)
        {
            Logger.Error(GameLog.MANAGERS, "ChampagneMoment failed to get GameModePlayerStatsManager");
        }
    }

    /// <summary>
    /// Clears the cached local view ID so the first report of a new match resolves it again from
    /// the current owner network user.
    /// </summary>
    public void StartMatch()
    {
        m_LocalClientViewID = uLink.NetworkViewID.unassigned;
    }

    /// <summary>
    /// Returns the localised text for an ID, or an empty string when TextManager has no entry, so
    /// callers can format or show it without a null check.
    /// </summary>
    private string ConvertTextIDToString(TextID a_textID)
    {
        TextEntry csvText = TextManager.TextEntry(a_textID);
        string localisedText = csvText != null ? csvText.text : string.Empty;
        return localisedText;
    }

    /// <summary>
    /// Called over the network for each reported moment: a_viewID is the player who earned it,
    /// a_targetViewID the other player in two-player moments, and a_value the number shown for
    /// streak moments. Each failed check below either logs or returns silently, and nothing is
    /// shown.
    /// </summary>
    [RPC]
    private void ReportMoment(WelreLia.ChampagneMoment a_momentID, float a_value, uLink.NetworkViewID a_viewID, uLink.NetworkViewID a_targetViewID)
    {
        ChampagneMomentData data = GameItemDatabase.GetItem<ChampagneMomentData>((int)a_momentID);
        if (data == null)
        {
            Logger.Error(GameLog.GAME_COMPONENTS, "ChampagneMoment ReportMoment could not get data for momentID: " + a_momentID.ToString());
            return;
        }

        if (a_viewID == uLink.NetworkViewID.unassigned)
        {
            Logger.Error(GameLog.GAME_COMPONENTS, "ReportMoment: player viewID is unassigned, " + data.GetName() + " will not be reported");
            return;
        }

        // Resolved lazily because the ID may have been unassigned at Start or cleared by
        // StartMatch.
        if (m_LocalClientViewID == uLink.NetworkViewID.unassigned)
        {
            if (RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser != null)
            {
                NetworkUserClient networkUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
                m_LocalClientViewID = uLink.NetworkView.Get(networkUser).viewID;
            }

            if (m_LocalClientViewID == uLink.NetworkViewID.unassigned)
            {
                Logger.Error(GameLog.GAME_COMPONENTS, "ReportMoment: m_LocalClientViewID viewID is unassigned, " + data.GetName() + " will not be reported");
                return;
            }
        }

        // Everyone shows to all clients, Self only to the earner, and the three SelfAnd types to
        // both the earner and the target player; any other type is logged and dropped.
        switch (data.m_NotificationType)
        {
            case ChampagneMomentData.NotificationType.Everyone:
                break;
            case ChampagneMomentData.NotificationType.Self:
                {
                    if (m_LocalClientViewID != a_viewID)
                    {
                        return;
                    }
                }
                break;
            case ChampagneMomentData.NotificationType.SelfAndPlayerSaved:
            case ChampagneMomentData.NotificationType.SelfAndPlayerDominated:
            case ChampagneMomentData.NotificationType.SelfAndPlayerRevenged:
                {
                    if (m_LocalClientViewID != a_viewID && m_LocalClientViewID != a_targetViewID)
                    {
                        return;
                    }
                }
                break;
            default:
                {
                    Logger.Error(GameLog.GAME_COMPONENTS, "ChampagneMoment ReportMoment m_NotificationType: " + data.m_NotificationType.ToString() + " is invalid");
                    return;
                }
        }

        // Falls back to the moment's name text when no dedicated notification text is set.
        TextID textID = data.m_LocalisedNotificationTextID;
        if (textID == TextID.Unassigned)
        {
            textID = data.GetLocalisedNameTextID();
        }

        string localisedText = string.Empty;

        // The layout depends on the moment ID, not the notification type: streak and point moments
        // show a number, single events show text only, and two-player moments fill names into the
        // text.
        switch (a_momentID)
        {
            case WelreLia.ChampagneMoment.KillStreak_Tier1:
            case WelreLia.ChampagneMoment.KillStreak_Tier2:
            case WelreLia.ChampagneMoment.KillStreak_Tier3:
            case WelreLia.ChampagneMoment.KillStreak_X:
            case WelreLia.ChampagneMoment.AssistStreak_Tier1:
            case WelreLia.ChampagneMoment.AssistStreak_Tier2:
            case WelreLia.ChampagneMoment.AssistStreak_Tier3:
            case WelreLia.ChampagneMoment.AssistStreak_X:
            case WelreLia.ChampagneMoment.HealingStreak_Tier1:
            case WelreLia.ChampagneMoment.HealingStreak_Tier2:
            case WelreLia.ChampagneMoment.HealingStreak_Tier3:
            case WelreLia.ChampagneMoment.HealingStreak_X:
            case WelreLia.ChampagneMoment.DamageStreak_Tier1:
            case WelreLia.ChampagneMoment.DamageStreak_Tier2:
            case WelreLia.ChampagneMoment.DamageStreak_Tier3:
            case WelreLia.ChampagneMoment.DamageStreak_X:
            case WelreLia.ChampagneMoment.ScoreStreak_Tier1:
            case WelreLia.ChampagneMoment.ScoreStreak_Tier2:
            case WelreLia.ChampagneMoment.ScoreStreak_Tier3:
            case WelreLia.ChampagneMoment.ScoreStreak_X:
            case WelreLia.ChampagneMoment.Cleanser_Tier1:
            case WelreLia.ChampagneMoment.Cleanser_Tier2:
            case WelreLia.ChampagneMoment.Cleanser_Tier3:
            case WelreLia.ChampagneMoment.Cleanser_X:
            case WelreLia.ChampagneMoment.CapturePoint_Tier1:
            case WelreLia.ChampagneMoment.CapturePoint_Tier2:
            case WelreLia.ChampagneMoment.CapturePoint_Tier3:
            case WelreLia.ChampagneMoment.CapturePoint_X:
            case WelreLia.ChampagneMoment.PointDefender_Tier1:
            case WelreLia.ChampagneMoment.PointDefender_Tier2:
            case WelreLia.ChampagneMoment.PointDefender_Tier3:
            case WelreLia.ChampagneMoment.PointDefender_X:
                {
                    // The value is floored before display, so 4.7 shows as 4 and -0.5 as -1; this
                    // notification lasts 3 seconds, like the other cases.
                    IGameUI.ChampAwardNotification(data.GetIconName(), ConvertTextIDToString(textID), Mathf.FloorToInt(a_value).ToString(), 3.0f);
                }
                break;
            case WelreLia.ChampagneMoment.DoubleKill:
            case WelreLia.ChampagneMoment.TripleKill:
            case WelreLia.ChampagneMoment.MultiKill:
            case WelreLia.ChampagneMoment.EscapeArtist:
            case WelreLia.ChampagneMoment.FirstBlood:
                {
                    IGameUI.ChampAwardNotification(data.GetIconName(), ConvertTextIDToString(textID), string.Empty, 3.0f);
                }
                break;
            case WelreLia.ChampagneMoment.Saviour:
            case WelreLia.ChampagneMoment.Domination:
            case WelreLia.ChampagneMoment.Revenge:
                {
                   // Placeholder {0} in the localised text receives the earner's name and {1} the
                   // target's; a failed name lookup puts the string error in its place.
                   localisedText = string.Format(ConvertTextIDToString(textID), m_PlayerStatsManager.GetNameFromViewID(a_viewID), m_PlayerStatsManager.GetNameFromViewID(a_targetViewID));
                   IGameUI.ChampAwardNotification(data.GetIconName(), localisedText, string.Empty, 3.0f);
                }
                break;
            default:
                {
                     // Moment IDs without a case still get a notification, with a diagnostic
                     // message as its text.
                     localisedText = "ChampagneMoment " + a_momentID.ToString() + " is not setup correctly on the client.";
                     IGameUI.ChampAwardNotification(data.GetIconName(), localisedText, string.Empty, 3.0f);
                }
                break;
        }
    }

    /// <summary>
    /// Unity entry point; the setup itself lives in _Start.
    /// </summary>
    void Start()
    {
        _Start();
    }
}

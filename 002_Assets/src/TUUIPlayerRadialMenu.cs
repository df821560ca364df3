/*
 * Builds and handles the interaction radial menu that opens when another player is targeted.
 * OnPlayerTarget stores the target and its plain and normalised names. It then builds one
 * selection per action (ignore, private message, friend, group, report), each with a disabled
 * state and hint text, and dispatches an event to open the selector scene. The public action
 * methods use the target and name stored by the most recent OnPlayerTarget. Chat and friends-list
 * references are fetched in Start and looked up again when still null.
 */
using System.Collections.Generic;
using UnityEngine;

public class TUUIPlayerRadialMenu : MonoBehaviour
{
    /// <summary>
    /// The scale and position are copied into the selector-opening event.
    /// </summary>
    public Vector3 SelectorHudScale;
    public Vector3 SelectorHudPosition;
    private GroupingUserClient m_groupingUser;
    /// <summary>
    /// Set by OnPlayerTarget; the action methods below read it and the two cached names.
    /// </summary>
    private GameObject m_currentInvitee;
    private TUUIChat m_UIChat;
    private UIFriendsList m_UIFriends;
    private GameObject m_LocalUser;

    private string m_currentInviteeName;
    private string m_currentInviteeNameNormalised;

    private void Start()
    {
        m_groupingUser = IGameUI.GetGroupingUser();

        m_UIChat = ClientApplication.instance.GetComponentInChildren<TUUIChat>();
        m_UIFriends = ClientApplication.instance.GetComponentInChildren<UIFriendsList>();

        m_LocalUser = IGameUI.GetLocalUser();
    }

    /// <summary>
    /// Packs the arguments into a selection: a is the icon sprite name, b the hint text, c the
    /// action, d the disabled flag, e the centre-text flag and f the slot. playerRadialMenu points
    /// back to this menu.
    /// </summary>
    TUUISelectorSelection CreateSelectorSelection(string a, string b, ButtonAction c, bool d, bool e, TUUISelectorHUD.ButtonPosition f)
    {
        return new TUUISelectorSelection {
                playerRadialMenu = this,
                icon = a,
                canAffordText = b,
                buttonAction = c,
                disabled = d,
                useCenterText = e,
                buttonPosition = f
        };
    }

    /// <summary>
    /// Returns null when there is no local user, and OnPlayerTarget then leaves out the group
    /// button. Otherwise the first failing check, in order, picks the disabled reason: group full
    /// while leading, in a group but not leader, target already a member, local permissions
    /// blocked, target permissions blocked. Only when every check passes is the button enabled with
    /// an invite prompt.
    /// </summary>
    TUUISelectorSelection SetUpGroupingSelection(TUUISelectorHUD.ButtonPosition a)
    {
        if (m_LocalUser)
        {
            ActionPermissionComponent component = m_LocalUser.GetComponent<ActionPermissionComponent>();
            // The target's permissions come from a proxy component found in its parents, so the
            // target must carry one.
            ActionPermissionComponentProxy componentInParents = m_currentInvitee.GetComponentInParents<ActionPermissionComponentProxy>(true);

            string c;
            bool d = false;
            if (m_groupingUser.IsLeader && m_groupingUser.IsGroupFull)
            {
                c = TextManager.Text(TextID.UIGamePlayerInteractionGroupFull);
                d = true;
            }
            else if (!m_groupingUser.IsLeader && m_groupingUser.InGroup)
            {
                c = TextManager.Text(TextID.UIGameGroupLeaderOnlyInvite);
                d = true;
            }
            else if (m_groupingUser.IsInGroupWith(m_currentInviteeNameNormalised))
            {
                c = string.Format(TextManager.Text(TextID.UIGameGroupAlreadyMember), m_currentInviteeName);
                d = true;
            }
            else if (!component.CheckActionAllowed<ActionPermissionComponent.ActionPermission>())
            {
                // After the general check fails, a false result for BLOCKED_BY_MATCHMAKING selects
                // the matchmaking message; any other block gives the generic self-block text.
                if (!component.CheckActionAllowedSpecific<ActionPermissionComponent.ActionPermission>(ActionPermissionComponent.ActionPermission.BLOCKED_BY_MATCHMAKING))
                {
                    c = TextManager.Text(TextID.UIGamePlayerInteractionBlockByPlayerMatchmaking);
                    d = true;
                }
                else
                {
                    c = TextManager.Text(TextID.UIGamePlayerInteractionGenericSelfBlock);
                    d = true;
                }
            }
            else if (!componentInParents.CheckActionAllowed<ActionPermissionComponent.ProxyActionPermission>())
            {
                // The target gets the same split, and its generic message includes the target's
                // name.
                if (!componentInParents.CheckActionAllowedSpecific<ActionPermissionComponent.ActionPermission>(ActionPermissionComponent.ActionPermission.BLOCKED_BY_MATCHMAKING))
                {
                    c = TextManager.Text(TextID.UIGamePlayerInteractionBlockByInviteeMatchmaking);
                    d = true;
                }
                else
                {
                    c = string.Format(TextManager.Text(TextID.UIGamePlayerInteractionGenericInviteeBlock), m_currentInviteeName);
                    d = true;
                }
            }
            else
            {
                c = string.Format(TextManager.Text(TextID.UIGamePlayerInteractionInviteGroup), m_currentInviteeName);
            }

            return CreateSelectorSelection("HUD_Defence_ConstructionUI_Group", c, ButtonAction.grouping, d, true, a);
        }

        return null;
    }

    /// <summary>
    /// The button is disabled with the unavailable text when no friends list can be found, when
    /// already friends, at the friend limit, or when the target has already sent an invite.
    /// </summary>
    TUUISelectorSelection SetUpFriendSelection(TUUISelectorHUD.ButtonPosition a)
    {
        bool flag = false;
        string text = string.Format(TextManager.Text(TextID.ChatBoxFriendPlayer), m_currentInviteeName);

        // The lookup is retried here in case the friends list was not present at Start.
        GetFriendReference();

        if (m_UIFriends == null)
        {
            flag = true;
            text = TextManager.Text(TextID.UIGamePlayerInteractionActionUnavailble);
        }
        else if (m_UIFriends.IsFriendsWith(m_currentInviteeName) || m_UIFriends.IsAtMaxFriends() || m_UIFriends.HasBeenInvitedBy(m_currentInviteeName))
        {
            flag = true;
            text = TextManager.Text(TextID.UIGamePlayerInteractionActionUnavailble);
        }

        return CreateSelectorSelection("HUD_Defence_ConstructionUI_FriendRequest", text, ButtonAction.friendInvite, flag, true, a);
    }

    TUUISelectorSelection SetUpPrivateMessageSelection(TUUISelectorHUD.ButtonPosition a)
    {
        return CreateSelectorSelection("HUD_Defence_ConstructionUI_PrivateMessage", string.Format(TextManager.Text(TextID.UIGamePlayerInteractionPrivateMessage), m_currentInviteeName), ButtonAction.privateMessage, false, true, a);
    }

    TUUISelectorSelection SetUpReportPlayerSelection(TUUISelectorHUD.ButtonPosition a)
    {
        string tempText = string.Format(TextManager.Text(TextID.ChatBoxReportPlayer), m_currentInviteeName);

        return CreateSelectorSelection("HUD_Defence_ConstructionUI_ReportPlayer", tempText, ButtonAction.report, false, true, a);
    }

    /// <summary>
    /// Disabled when no friends list is found or the target is already ignored. In that case the
    /// hint becomes a fixed English string rather than a TextManager lookup.
    /// </summary>
    TUUISelectorSelection SetUpIgnorePlayerSelection(TUUISelectorHUD.ButtonPosition a)
    {
        string tempText = string.Format(TextManager.Text(TextID.ChatBoxIgnorePlayer), m_currentInviteeName);
        
        GetFriendReference();
        
        bool ignoring = false;
        
        if (m_UIFriends == null)
        {
            ignoring = true;
        }
        else
        {
            ignoring = m_UIFriends.IsIgnoring(m_currentInviteeName);
        }

        if (ignoring)
        {
            tempText = string.Format("Adding {0} to your Ignore List is unavailable.", m_currentInviteeName);
        }

        return CreateSelectorSelection("HUD_Defence_ConstructionUI_AddtoIgnore", tempText, ButtonAction.ignore, ignoring, true, a);
    }

    /// <summary>
    /// Both names are read from a DisplayNameProviderClient in the target's parents, so the target
    /// must have one. The slots are ignore at L_LEFT, message at LEFT, friend at RIGHT, group at
    /// TOP when available, and report at L_RIGHT. The event bypasses the scene queue and names this
    /// GameObject as owner.
    /// </summary>
    public void OnPlayerTarget(GameObject a)
    {
        m_currentInvitee = a;
        m_currentInviteeName = m_currentInvitee.GetComponentInParents<DisplayNameProviderClient>(true).displayName.DisplayNamePlain;
        m_currentInviteeNameNormalised = m_currentInvitee.GetComponentInParents<DisplayNameProviderClient>(true).displayName.DisplayNameNormalised;
        
        List<TUUISelectorSelection> selections = new List<TUUISelectorSelection>();

        selections.Add (SetUpIgnorePlayerSelection(TUUISelectorHUD.ButtonPosition.L_LEFT));

        selections.Add (SetUpPrivateMessageSelection(TUUISelectorHUD.ButtonPosition.LEFT));

        selections.Add (SetUpFriendSelection(TUUISelectorHUD.ButtonPosition.RIGHT));
        
        TUUISelectorSelection setUpGroupingResult = SetUpGroupingSelection(TUUISelectorHUD.ButtonPosition.TOP);
        if (setUpGroupingResult != null)
        {
            selections.Add (setUpGroupingResult);
        }
        
        selections.Add (SetUpReportPlayerSelection(TUUISelectorHUD.ButtonPosition.L_RIGHT));

        TUUIRoot.TUUIEvent_OpenSelectorSceneBypassingQueue openSelectorBypass = new TUUIRoot.TUUIEvent_OpenSelectorSceneBypassingQueue ();

        openSelectorBypass.selections = selections;
        
        // The title is the localised select text, with the plain target name as its format
        // argument.
        openSelectorBypass.titleText = LocalizedString.New(TextID.UIGamePlayerInteractionSelect, new object [] { m_currentInviteeName }).GetLocalizedText();
        openSelectorBypass.owningObject = gameObject;
        openSelectorBypass.scale = SelectorHudScale;
        openSelectorBypass.position = SelectorHudPosition;
        
        EventDispatcher.instance.DispatchEvent(openSelectorBypass, true);
    }
    
    void GetChatReference()
    {
        if (m_UIChat == null)
        {
            m_UIChat = ClientApplication.instance.GetComponentInChildren<TUUIChat>();
        }
    }

    void GetFriendReference()
    {
        if (m_UIFriends == null)
        {
            m_UIFriends = ClientApplication.instance.GetComponentInChildren<UIFriendsList>();
        }
    }

    /// <summary>
    /// Acts only if the stored target still exists; Unity's bool check also treats a destroyed
    /// object as absent.
    /// </summary>
    public void InviteToGroup()
    {
        if (m_currentInvitee)
        {
            m_groupingUser.InviteToGroup(m_currentInviteeName);
            
        }
    }

    /// <summary>
    /// Does not check the target; it forwards the stored name through an event.
    /// </summary>
    public void InviteFriend()
    {
        TUUICloseRadialMenuOpenFriendInvite temp = new TUUICloseRadialMenuOpenFriendInvite();
        
        temp.playerName = m_currentInviteeName;
        EventDispatcher.instance.DispatchEvent(temp, true);
    }

    /// <summary>
    /// Does nothing if the report scene is already open. Otherwise the name is stored under a fixed
    /// CrossSceneData key before the open-scene event is sent, so it is in place when the scene
    /// opens.
    /// </summary>
    public void ReportPlayer()
    {
        if (!TUUIRoot.instance.IsSceneOpened("UIReportPlayer", true))
        {
            CrossSceneData.instance.SetValue<string>("ReportPlayer.Playername", m_currentInviteeName);
            EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIReportPlayer", TUUILayer.Popup2, false), true);
        }
    }

    public void IgnorePlayer()
    {
        TUUICloseRadialMenuOpenIgnorePlayer temp = new TUUICloseRadialMenuOpenIgnorePlayer();
        
        temp.playerName = m_currentInviteeName;
        EventDispatcher.instance.DispatchEvent(temp, true);
    }

    /// <summary>
    /// Unlocks the cursor, then calls SelectInputBox 0.1 seconds later. Invoke resolves the method
    /// by its string name, so renaming SelectInputBox breaks this call without a compile error.
    /// </summary>
    public void PrivateMessage()
    {
        InputManager.UnlockCursor(InputManager.instance);
        Invoke("SelectInputBox", 0.1f);
    }

    /// <summary>
    /// Refetches the chat reference if it is missing, then fills the private message input for the
    /// stored target.
    /// </summary>
    public void SelectInputBox()
    {
        GetChatReference();
        m_UIChat.SelectAndPopulatePrivate(m_currentInviteeName);
    }
}

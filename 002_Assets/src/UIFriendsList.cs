/*
 * Maintains a social panel with two tabs: friends (pending invites, online and offline friends)
 * and an ignore list. Data comes from client components on the owner network user, fetched lazily
 * through the properties below. Their change events, together with add/remove events from the
 * EventDispatcher, drive PopulateTable, which refreshes the cached lists, fills the matching UI
 * section's grid rows and announces new invites or friends in chat. Update refreshes the online
 * friends' presence text and button bindings about once per second. Invite answers are sent to the
 * server either at once or after a row animation finishes, and table repositioning waits on the
 * animsPlaying counter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text;
using UnityEngine;
using AnimationOrTween;
using ClientServices = IGameUI;
using Assets.Scripts.Game.Events.Systems;
using GroupingUser = GroupingUserClient;

public class UIFriendsList : MonoBehaviour {

    public UIFriendsListTable friendsListTable;
    public UITable ignoreListTable;
    public UIPanel friendsListPanel;
    public UIPanel ignoreListPanel;
    public UIScrollBar friendsListScrollBar;
    public UIScrollBar ignoreListScrollBar;
    public UIToggle friendsListToggleButton;
    public UIToggle ignoreListToggleButton;
    public int maxDisplayNameSize = 12;

    /// <summary>
    /// Cached copies of the server lists, replaced on each PopulateTable refresh of the matching
    /// section; the query methods below read these caches, not the components.
    /// </summary>
    List<FriendInvite> invites = new List<FriendInvite>();
    List<Friend> friends = new List<Friend>();
    List<Ignore> ignores = new List<Ignore>();
    /// <summary>
    /// Friends seen online at the last refresh. UpdateFriendsData compares against it to find
    /// friends who have just come online, so only those trigger the "friend online" chat line.
    /// </summary>
    List<Friend> previousFriendsOnline = new List<Friend>();
    private ActionPermissionComponent _actionPermissionsComponent;
    private ClientFriendListComponent _friendDataComponent;
    private ClientIgnoreListComponent _ignoreDataComponent;
    private GroupingUserClient _groupComponent;
    private ClientChallengeComponent _challengeComponent;
    /// <summary>
    /// Suppresses the "friend online" announcements on the first UpdateFriendsData pass, so friends
    /// already online when the list first loads are not reported as new arrivals.
    /// </summary>
    bool initialFriendDataRun = true;
    private string lastChallengeeDisplayName;
    private TUUIChat m_UIChat;

    /// <summary>
    /// Reused by GetTimeMinutesAndSeconds; it is emptied by setting Length to 0 before each format.
    /// </summary>
    StringBuilder sb = new StringBuilder();
    int numOnline;
    int numOffline;
    /// <summary>
    /// Time.time threshold for the next presence refresh in Update; it advances by one second per
    /// refresh.
    /// </summary>
    float nextOnlineFriendUpdate = 0f;

    /// <summary>
    /// Baseline counts from the previous refresh. PopulateTable compares the fresh list sizes
    /// against them to decide whether something new arrived; a rise triggers a tab switch and
    /// notifications. The lazy properties seed them so that entries present at startup are not
    /// treated as new.
    /// </summary>
    int originalNumOfInvites;
    int originalNumOfFriends;
    int maxFriends = 0;
    int originalNumOfIgnores;
    int maxIgnores = 0;
    /// <summary>
    /// Chooses where OnSubmitInput sends the typed name: false sends a friend request, true adds an
    /// ignore. TabFriendsList and TabIgnoreList set it.
    /// </summary>
    bool sendInputTextToIgnoreList = false;
    /// <summary>
    /// True for about two seconds after a friend or ignore response while ClearInput runs. During
    /// that time OnSubmitInput ignores submissions, so the feedback text shown in the input box is
    /// not submitted as a name.
    /// </summary>
    bool clearInput = false;
    int timeInMins;
    /// <summary>
    /// Number of invite-row animations still running; CallRepositionTables waits until it returns
    /// to zero.
    /// </summary>
    int animsPlaying;

    /// <summary>
    /// Returns null until the owner network user exists, and retries on every access until then. On
    /// the first successful lookup it subscribes to invite and friend changes and records the
    /// starting counts. It also caches the ActionPermissionComponent, which the button-state
    /// methods use directly, so this property must have resolved before those methods run.
    /// </summary>
    private ClientFriendListComponent FriendDataComponent
    {
        get
        {
            if (this._friendDataComponent == null)
            {
                if (RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser)
                {
                    this._friendDataComponent = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser.GetComponent<ClientFriendListComponent>();
                    this._friendDataComponent.OnFriendInvitesChanged += OnFriendInvitesChanged;
                    this._friendDataComponent.OnFriendsChanged += OnFriendsChanged;

                    this.originalNumOfInvites = this._friendDataComponent.ListFriendInvites().Count();
                    this.originalNumOfFriends = this._friendDataComponent.ListFriends().Count();
                    this._actionPermissionsComponent = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser.GetComponent<ActionPermissionComponent>();
                }
            }
            return this._friendDataComponent;
        }
    }

	/// <summary>
	/// Same lazy pattern as FriendDataComponent: on first resolution it subscribes to ignore-list
	/// changes and records the starting ignore count as the growth baseline.
	/// </summary>
	private ClientIgnoreListComponent IgnoreDataComponent
    {
        get
        {
            if (this._ignoreDataComponent == null)
            {
                if (RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser)
                {
                    this._ignoreDataComponent = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser.GetComponent<ClientIgnoreListComponent>();
					this._ignoreDataComponent.OnIgnoreListChanged += new Action(this.OnIgnoreListChanged);
					this.originalNumOfIgnores = this._ignoreDataComponent.ListIgnores().Count<Ignore>();
				}
            }
            return this._ignoreDataComponent;
        }
    }
    /// <summary>
    /// Lazily cached grouping component of the owner network user; null while no owner user exists.
    /// </summary>
    private GroupingUserClient GroupComponent
    {
        get
        {
            if (this._groupComponent == null)
            {
                if (RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser)
                {
                    this._groupComponent = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser.GetComponent<GroupingUserClient>();
                }
            }
            return this._groupComponent;
        }
    }
    /// <summary>
    /// Lazily cached challenge component of the owner network user; null while no owner user
    /// exists.
    /// </summary>
    private ClientChallengeComponent ChallengeComponent
    {
        get
        {
            if (this._challengeComponent == null)
            {
                if (RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser)
                {
                    this._challengeComponent = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser.GetComponent<ClientChallengeComponent>();
                }
            }
            return this._challengeComponent;
        }
    }

	/// <summary>
	/// Registers this panel with the shared save state, reopens whichever tab was last saved,
	/// subscribes to the global friend and ignore events, and publishes the tooltip strings the row
	/// buttons bind to.
	/// </summary>
	private void Start()
	{
		RegistrySingleton<SocialRightSaveState>.instance.friendsListComponent = this;
		// Restores the saved tab; any value other than Friends opens the ignore tab.
		if (RegistrySingleton<SocialRightSaveState>.instance.openFriendsListTab == SocialRightSaveState.OpenFriendsListTab.Friends)
		{
			this.TabFriendsList();
		}
		else
		{
			this.TabIgnoreList();
		}
		this.TryGetChatComponent();
		// These listeners let other UI send friend and ignore actions through this panel;
		// OnDestroy removes the same five delegates.
		EventDispatcher.instance.AddEventListener<AddFriendEvent>(this, new EventDispatcher.EventDelegate<AddFriendEvent>(this.AddPlayerFriendTriggered));
		EventDispatcher.instance.AddEventListener<RemoveFriendEvent>(this, new EventDispatcher.EventDelegate<RemoveFriendEvent>(this.RemovePlayerFriendTriggered));
		EventDispatcher.instance.AddEventListener<AddIgnoreEvent>(this, new EventDispatcher.EventDelegate<AddIgnoreEvent>(this.AddIgnoreTriggered));
		EventDispatcher.instance.AddEventListener<RemoveIgnoreEvent>(this, new EventDispatcher.EventDelegate<RemoveIgnoreEvent>(this.RemoveIgnoreTriggered));
		EventDispatcher.instance.AddEventListener<LastFriendInviteEvent>(this, new EventDispatcher.EventDelegate<LastFriendInviteEvent>(this.LastFriendInviteTriggered));
		// Tooltip titles and descriptions are pushed once into data-binding keys, where row
		// widgets read them by key.
		DataBindingManager.instance.SetValue<string>("UIFriendsList.FriendPMToolTipName", TextManager.Text(TextID.FriendPMName));
		DataBindingManager.instance.SetValue<string>("UIFriendsList.FriendPMToolTipDescription", TextManager.Text(TextID.FriendPMDesc));
		DataBindingManager.instance.SetValue<string>("UIFriendsList.InviteToGroupToolTipName", TextManager.Text(TextID.GroupInviteName));
		DataBindingManager.instance.SetValue<string>("UIFriendsList.InviteToGroupToolTipDescription", TextManager.Text(TextID.GroupInviteDesc));
		DataBindingManager.instance.SetValue<string>("UIFriendsList.FriendRemoveToolTipName", TextManager.Text(TextID.FriendRemoveName));
		DataBindingManager.instance.SetValue<string>("UIFriendsList.FriendRemoveToolTipDescription", TextManager.Text(TextID.FriendRemoveDesc));
		DataBindingManager.instance.SetValue<string>("UIFriendsList.RemoveIgnoreToolTipName", TextManager.Text(TextID.FriendRemoveIgnoreListName));
		DataBindingManager.instance.SetValue<string>("UIFriendsList.RemoveIgnoreToolTipDescription", TextManager.Text(TextID.FriendRemoveIgnoreListDesc));
		DataBindingManager.instance.SetValue<string>("UIFriendsList.FriendChallengeToolTipName", TextManager.Text(TextID.FriendChallengeName));
		DataBindingManager.instance.SetValue<string>("UIFriendsList.FriendChallengeToolTipDescription", TextManager.Text(TextID.FriendChallengeDesc));
		DataBindingManager.instance.SetValue<string>("SocialRight.FriendButton.Tooltips.Title", TextManager.Text(TextID.UIGameFriendsManagementTooltipTitle));
		DataBindingManager.instance.SetValue<string>("SocialRight.FriendButton.Tooltips.Description", TextManager.Text(TextID.UIGameFriendsManagementTooltipDescription));
	}

	/// <summary>
	/// Event-driven requests pass false so the reply text does not overwrite what the player is
	/// typing in the input box; the chat message still appears.
	/// </summary>
	private void AddPlayerFriendTriggered(AddFriendEvent a)
	{
		this.SendFriendRequest(a.playerName, false);
	}

	private void RemovePlayerFriendTriggered(RemoveFriendEvent a)
	{
		this.RemoveFriend(a.playerName);
	}

	private void AddIgnoreTriggered(AddIgnoreEvent a)
	{
		this.AddIgnore(a.playerName, false);
	}

	private void RemoveIgnoreTriggered(RemoveIgnoreEvent a)
	{
		this.RemoveIgnore(a.playerName);
	}

	private void LastFriendInviteTriggered(LastFriendInviteEvent a)
	{
		this.LastFriendInvite(a.accepted);
	}

	/// <summary>
	/// Unsubscribes from the data components and the dispatcher.
	/// </summary>
	private void OnDestroy()
	{
		// The backing fields are tested instead of the properties, because reading a property
		// while its field is null could resolve the component and add a fresh subscription during
		// teardown.
		if (this._friendDataComponent != null)
		{
			this.FriendDataComponent.OnFriendInvitesChanged -= new Action<IEnumerable<FriendInvite>>(this.OnFriendInvitesChanged);
			this.FriendDataComponent.OnFriendsChanged -= new Action<IEnumerable<Friend>>(this.OnFriendsChanged);
		}
		if (this._ignoreDataComponent != null)
		{
			this.IgnoreDataComponent.OnIgnoreListChanged -= new Action(this.OnIgnoreListChanged);
		}
		EventDispatcher.instance.RemoveEventListener<AddFriendEvent>(new EventDispatcher.EventDelegate<AddFriendEvent>(this.AddPlayerFriendTriggered));
		EventDispatcher.instance.RemoveEventListener<RemoveFriendEvent>(new EventDispatcher.EventDelegate<RemoveFriendEvent>(this.RemovePlayerFriendTriggered));
		EventDispatcher.instance.RemoveEventListener<AddIgnoreEvent>(new EventDispatcher.EventDelegate<AddIgnoreEvent>(this.AddIgnoreTriggered));
		EventDispatcher.instance.RemoveEventListener<RemoveIgnoreEvent>(new EventDispatcher.EventDelegate<RemoveIgnoreEvent>(this.RemoveIgnoreTriggered));
		EventDispatcher.instance.RemoveEventListener<LastFriendInviteEvent>(new EventDispatcher.EventDelegate<LastFriendInviteEvent>(this.LastFriendInviteTriggered));
	}

	/// <summary>
	/// Child 0 of the friends table is the invites section, which PopulateTable identifies by its
	/// object name.
	/// </summary>
	private void OnFriendInvitesChanged(IEnumerable<FriendInvite> a)
	{
		this.PopulateTable(this.friendsListTable.transform.GetChild(0).GetComponent<UIFriendsListSection>());
	}

	/// <summary>
	/// One friends-changed event refreshes both the online (child 1) and offline (child 2)
	/// sections, and each refresh calls UpdateFriendsData.
	/// </summary>
	private void OnFriendsChanged(IEnumerable<Friend> a)
	{
		this.PopulateTable(this.friendsListTable.transform.GetChild(1).GetComponent<UIFriendsListSection>());
		this.PopulateTable(this.friendsListTable.transform.GetChild(2).GetComponent<UIFriendsListSection>());
	}

	private void OnIgnoreListChanged()
	{
		this.PopulateTable(this.ignoreListTable.transform.GetChild(0).GetComponent<UIFriendsListSection>());
	}

	/// <summary>
	/// Case-insensitive ordinal match against the cached friends list from the last refresh, so
	/// "Alpha" and "alpha" both match.
	/// </summary>
	public bool IsFriendsWith(string a)
	{
		string name = a;
		return this.friends.Any((Friend s) => s.displayName.Equals(name, StringComparison.OrdinalIgnoreCase));
	}

	public bool IsIgnoring(string a)
	{
		string name = a;
		return this.ignores.Any((Ignore s) => s.displayName.Equals(name, StringComparison.OrdinalIgnoreCase));
	}

	/// <summary>
	/// True only when the cached count equals the limit; maxFriends stays 0 until UpdateFriendsData
	/// has read MaxFriendCount.
	/// </summary>
	public bool IsAtMaxFriends()
	{
		return this.friends.Count == this.maxFriends;
	}

	/// <summary>
	/// Unlike IsFriendsWith, this uses the exact, case-sensitive string equality of == against the
	/// cached invites.
	/// </summary>
	public bool HasBeenInvitedBy(string a)
	{
		using (List<FriendInvite>.Enumerator enumerator = this.invites.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				if (enumerator.Current.displayName == a)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Refreshes the friend cache and limit, counts online and offline friends into numOnline and
	/// numOffline, and announces newly online friends. It does not zero the counters itself;
	/// PopulateTable zeroes them first.
	/// </summary>
	private void UpdateFriendsData()
	{
		if (this.FriendDataComponent != null)
		{
			// Friends from the current server list that are not in previousFriendsOnline; those
			// among them now online are the ones that have just come online.
			List<Friend> list = new List<Friend>(this.FriendDataComponent.ListFriends()).Except(this.previousFriendsOnline).ToList<Friend>();
			// Skipped on the first pass; for example, three friends online at load produce no
			// messages, but a fourth coming online later produces one.
			if (!this.initialFriendDataRun)
			{
				foreach (Friend current in list)
				{
					if (current.isOnline)
					{
						// The color-tag prefix shades the line in the chat box, and the friend's
						// display name is passed as the message's associated name.
						ClientServices.GetChat().LocalSystemMessage("[47ff00]" + string.Format(TextManager.Text(TextID.ChatBoxFriendOnline), current.displayName), current.displayName, SystemMessageType.All);
						if (ClientServices.GetChat().chatUIData.optionMessageSounds)
						{
							AudioManager.PostEvent("GUI/Notification/FriendOnline", null);
						}
					}
				}
			}
		}
		// The cache is replaced only when the component exists; otherwise the counting below runs
		// over the previous cache.
		if (this.FriendDataComponent != null)
		{
			this.friends = new List<Friend>(this.FriendDataComponent.ListFriends());
			this.maxFriends = this.FriendDataComponent.MaxFriendCount;
		}
		// Example: with friends A online and B offline, numOnline becomes 1 and numOffline 1, A is
		// added to previousFriendsOnline and B is removed from it, so the next refresh does not
		// announce A again.
		foreach (Friend current2 in this.friends)
		{
			if (current2.isOnline)
			{
				this.numOnline++;
				// This runs more than once on each refresh, so a friend who stays online is added
				// only the first time.
				if (!this.previousFriendsOnline.Contains(current2))
				{
					this.previousFriendsOnline.Add(current2);
				}
			}
			else
			{
				this.numOffline++;
				this.previousFriendsOnline.Remove(current2);
			}
		}
		// Cleared after any run, including one where the component was still null.
		this.initialFriendDataRun = false;
		// Publishes the online count for the tab button label.
		DataBindingManager.instance.SetValue<string>("UIFriendsList.ButtonLabelOnline", this.numOnline.ToString());
	}

    #region Friends Interactions

    /// <summary>
    /// Caches the chat UI found under the client application; skipped once it is found or while the
    /// application instance is absent.
    /// </summary>
    void TryGetChatComponent() {
        if (ClientApplication.instance != (ClientApplication) null && this.m_UIChat == null) {
            this.m_UIChat = ClientApplication.instance.GetComponentInChildren<TUUIChat>();
        }
    }

    /// <summary>
    /// Refreshes one foldable section, chosen by the section object's name: invites, online
    /// friends, offline friends or ignores. Each case reloads its data, handles growth over the
    /// stored baseline, sizes the grid, then writes rows in list order using a running index n. A
    /// null section does nothing. Afterwards the title layout and fold state are updated and a
    /// deferred table reposition starts.
    /// </summary>
    public void PopulateTable(UIFriendsListSection section) {
        if (section != (UIFriendsListSection) null) {
            UIFriendsListRow row;
            int n = 0;
            // Zeroed here because UpdateFriendsData only increments them; without this, the counts
            // would keep growing across refreshes and the grids would get too many rows.
            this.numOnline = 0;
            this.numOffline = 0;
            switch (section.name) {
                case "FoldableSection0": // friend invites

                    if (this.FriendDataComponent != null) {
                        invites = this.FriendDataComponent.ListFriendInvites().ToList();
                    }
                    // More invites than at the last refresh means a new one arrived. The panel
                    // switches to the friends tab, unfolds the invites section, posts a chat line
                    // and raises a toast, using the last invite in the list as the new one.
                    if (invites.Count > originalNumOfInvites) { // number of invites increased
                        TabFriendsList();
                        if (this.friendsListTable && this.friendsListTable.transform.GetChild(0).GetComponent<UIFriendsListSection>().folded)
                        {
                            this.friendsListTable.transform.GetChild(0).GetComponent<UIFriendsListSection>().folded = false;
                            this.friendsListTable.transform.GetChild(0).GetComponent<UIFriendsListSection>().UpdateFoldedSection();
                        }
                        ClientServices.GetChat().LocalSystemMessage(
                            string.Format(TextManager.Text(TextID.ChatBoxFriendInvitation), invites[invites.Count - 1].displayName),
                            invites[invites.Count - 1].displayName, SystemMessageType.All);
                        // Any open friend-type toast is cancelled before the new invite toast is
                        // dispatched.
                        EventDispatcher.instance.DispatchEvent(new CancelToastEvent(){type = TUUIChat.promptTypes.friend}, true);
                        TUEventFriendListInviteToastPopUp request = new TUEventFriendListInviteToastPopUp();
                        request.toastType = TUUIToastPopUp.ToastType.friendInvite;
                        request.inviter = invites[invites.Count - 1].displayName;
                        // The toast gets a reference to this panel so it can send its
                        // accept/reject choice back, through ToastInviteResponse or the
                        // LastFriendInvite event.
                        request.friendsList = this;
                        EventDispatcher.instance.DispatchEvent(request, true);
                    }
                    // The grid creates itemsCount rows; the loop below then addresses them as
                    // children 0..n-1. Invites with a null name get a row but are not filled in.
                    section.grid.itemsCount = invites.Count;
                    section.grid.Reposition();
                    n = 0;
                    foreach (FriendInvite a in invites) {
                        if (a.displayName != null) {
                            row = section.grid.transform.GetChild(n).GetComponent<UIFriendsListRow>();
                            row.index = n;
                            // An empty display name keeps a unique row key built from the invite
                            // id, e.g. id 42 gives "Unavailable #42", while the visible label
                            // stays empty.
                            if (a.displayName != string.Empty)
                            {
                                row.userName = a.displayName;
                            }
                            else
                            {
                                row.userName = "Unavailable #" + a.id;
                            }
                            row.userNameLabel.text = this.ShortenDisplayName(a.displayName);
                            row.userStatus.text = TextManager.Text(TextID.FriendPlayerInvitedYou);
                            // The feedback label stays hidden until the player answers the invite
                            // in HandleFriendInvite.
                            NGUITools.SetActive(row.feedback.gameObject, false);
                            (row as UIInviteRow).invite = a;
                            n += 1;
                        }
                    }
                    // Stored after the growth check, so the next refresh compares against this
                    // count.
                    this.originalNumOfInvites = invites.Count;
                    // The pending-invites icon is shown while at least one invite exists.
                    DataBindingManager.instance.SetValue<bool>("UIFriendsList.ShowPendingInvitesIcon", (invites.Count > 0));
                    section.sectionTitleLabel.text = TextManager.Text(TextID.FriendRequestLabel);
                    section.sectionNumberLabel.text = "(" + section.grid.itemsCount + ")";
                    break;
                case "FoldableSection1": // online friends

                    // Recomputes friends, numOnline and numOffline; numOnline sizes this grid
                    // below.
                    UpdateFriendsData();

                    // A higher friend count than the last refresh means someone accepted a
                    // request. The panel switches tabs, unfolds the online section and posts a
                    // handshake line naming the last friend in the list.
                    if (this.friends.Count > this.originalNumOfFriends) { // number of friends increased
                        TabFriendsList();
                        if (this.friendsListTable && this.friendsListTable.transform.GetChild(1).GetComponent<UIFriendsListSection>().folded) {
                            this.friendsListTable.transform.GetChild(1).GetComponent<UIFriendsListSection>().folded = false;
                            this.friendsListTable.transform.GetChild(1).GetComponent<UIFriendsListSection>().UpdateFoldedSection();
                        }
                        ClientServices.GetChat().LocalSystemMessage(
                            string.Format(TextManager.Text(TextID.ChatBoxFriendHandshake), friends[friends.Count - 1].displayName),
                            friends[friends.Count - 1].displayName, SystemMessageType.All);
                    }
                    this.originalNumOfFriends = friends.Count;

                    section.grid.itemsCount = 0; // hack so that extra rows are removed
                    section.grid.Reposition();
                    // numOnline counts only isOnline friends, and the loop below fills one row per
                    // online friend with a non-null name.
                    section.grid.itemsCount = this.numOnline;
                    section.grid.Reposition();
                    n = 0;
                    foreach (Friend friend in this.friends) {
                        if (friend.isOnline && friend.displayName != null) {
                            row = section.grid.transform.GetChild(n).GetComponent<UIFriendsListRow>();
                            row.index = n;
                            if (friend.displayName != string.Empty)
                            {
                                row.userName = friend.displayName;
                            }
                            else
                            {
                                row.userName = "Unavailable #" + friend.id;
                            }
                            row.userNameLabel.text = this.ShortenDisplayName(friend.displayName);
                            n += 1;

                            // DECEPTICON rows get a different head sprite and a purple background;
                            // MakePixelPerfect resizes the sprite to its native size.
                            if (friend.faction == Faction.DECEPTICON)
                            {
                                UISprite factionIcon = row.transform.Find("FactionIcon").GetComponent<UISprite>();
                                factionIcon.spriteName = "Hangar_Icon_DecepticonHead";
                                factionIcon.MakePixelPerfect();
                                UISprite factionBackground = row.transform.Find("FactionBackground").GetComponent<UISprite>();
                                factionBackground.color = new Color(0.35f, 0.09f, 0.51f);
                            }

                            // Button bindings are keyed by display name, e.g.
                            // "UIFriendsList.Alpha.RemoveFriendButtonActive", so two rows with the
                            // same name would share one binding.
                            DataBindingManager.instance.SetValue<bool>("UIFriendsList." + friend.displayName + ".RemoveFriendButtonActive", true);

                            IGameMode gameMode;
                            // The presence mode is chosen once here. A non-empty custom faction
                            // text for the friend's game mode is written now and marked STATIC, so
                            // Update leaves it alone. A known game mode without such text is
                            // marked UPDATE_WITH_RULESET_NAME. No location or an unknown mode is
                            // marked UPDATE_SHORT. UpdateOnlineFriends then refreshes the timers
                            // for both non-STATIC modes.
                            if (friend.location != null && RegistrySingleton<GameModeProvider>.instance.TryGetGameMode(friend.location.gameModeId, out gameMode)){
                                if((friend.faction == Faction.AUTOBOT) &&
                                     (TextManager.Text(gameMode.gameModeTemplateRuleset.CustomAutobotPresenceTextId) != string.Empty))
                                    {
                                    row.userStatus.text = TextManager.Text(gameMode.gameModeTemplateRuleset.CustomAutobotPresenceTextId);
                                    row.userPresenceUpdate = UIFriendsListRow.UserPresenceUpdate.STATIC;
                                }
                                else if((friend.faction == Faction.DECEPTICON) &&
                                          (TextManager.Text(gameMode.gameModeTemplateRuleset.CustomDecepticonPresenceTextId) != string.Empty))
                                {
                                    row.userStatus.text = TextManager.Text(gameMode.gameModeTemplateRuleset.CustomDecepticonPresenceTextId);
                                    row.userPresenceUpdate = UIFriendsListRow.UserPresenceUpdate.STATIC;
                                }
                                else
                                {
                                    // set the presence
                                    row.userPresenceUpdate = UIFriendsListRow.UserPresenceUpdate.UPDATE_WITH_RULESET_NAME;
                                }
                            }
                            else
                            {
                                // set the presence
                                row.userPresenceUpdate = UIFriendsListRow.UserPresenceUpdate.UPDATE_SHORT;
                            }
                        }
                    }
                    section.sectionTitleLabel.text = TextManager.Text(TextID.FriendOnlineLabel);
                    section.sectionNumberLabel.text = "(" + section.grid.itemsCount + ")";
                    break;
                case "FoldableSection2": // offline friends

                    // Counting happens again here because each PopulateTable call zeroes numOnline
                    // and numOffline first.
                    UpdateFriendsData();

                    section.grid.itemsCount = 0; // hack so that extra rows are removed
                    section.grid.Reposition();
                    section.grid.itemsCount = this.numOffline;
                    section.grid.Reposition();
                    n = 0;
                    foreach (Friend friend in this.friends) {
                        if (!friend.isOnline && friend.displayName != null) {
                            row = section.grid.transform.GetChild(n).GetComponent<UIFriendsListRow>();
                            row.index = n;
                            if (friend.displayName != string.Empty)
                            {
                                row.userName = friend.displayName;
                            }
                            else
                            {
                                row.userName = "Unavailable #" + friend.id;
                            }
                            row.userNameLabel.text = this.ShortenDisplayName(friend.displayName);
                            row.userStatus.text = TextManager.Text(TextID.FriendCurrentlyOffline);
                            // Rows are looked up by name; the click is wired through an NGUI
                            // EventDelegate naming OfflinePanelRemoveFriendButtonClicked, which
                            // finds the row from the clicked button.
                            UIButton removeFriendButtonInstance = row.transform.Find("RemoveFriendButton").GetComponent<UIButton>();
                            if (removeFriendButtonInstance)
                            {
                                removeFriendButtonInstance.onClick.Add(new EventDelegate(this, "OfflinePanelRemoveFriendButtonClicked"));
                            }
                            n += 1;
                        }
                    }
                    section.sectionTitleLabel.text = TextManager.Text(TextID.FriendOfflineLabel);
                    section.sectionNumberLabel.text = "(" + section.grid.itemsCount + ")";
                    break;
                case "FoldableSectionIgnore": // ignored users

					// The cache and limit are refreshed only when the component and its list
					// exist; otherwise the previous cache is shown.
					if (this.IgnoreDataComponent != null && this.IgnoreDataComponent.ListIgnores() != null)
					{
						this.ignores = this.IgnoreDataComponent.ListIgnores().ToList<Ignore>();
						this.maxIgnores = this.IgnoreDataComponent.MaxIgnoreCount;
					}
					// Growth switches to the ignore tab and unfolds its section; unlike the
					// friends sections, no chat line is posted here.
					if (this.ignores.Count > this.originalNumOfIgnores)
					{
						this.TabIgnoreList();
						if (this.ignoreListTable && this.ignoreListTable.transform.GetChild(0).GetComponent<UIFriendsListSection>().folded)
						{
							this.ignoreListTable.transform.GetChild(0).GetComponent<UIFriendsListSection>().folded = false;
							this.ignoreListTable.transform.GetChild(0).GetComponent<UIFriendsListSection>().UpdateFoldedSection();
						}
					}
					this.originalNumOfIgnores = this.ignores.Count;
					section.grid.itemsCount = 0;
					section.grid.Reposition();
					section.grid.itemsCount = this.ignores.Count;
					section.grid.Reposition();
					int num = 0;
					using (List<Ignore>.Enumerator enumerator = this.ignores.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							Ignore current = enumerator.Current;
							if (current.displayName != null)
							{
								UIFriendsListRow component = section.grid.transform.GetChild(num).GetComponent<UIFriendsListRow>();
								component.index = num;
								if (current.displayName != string.Empty)
								{
									component.userName = current.displayName;
								}
								else
								{
									component.userName = "Unavailable #" + current.id;
								}
								component.userNameLabel.text = this.ShortenDisplayName(current.displayName);
								component.userStatus.text = TextManager.Text(TextID.FriendCurrentlyIgnored);
								num++;
							}
						}
					}
					section.sectionTitleLabel.text = TextManager.Text(TextID.FriendIgnoreLabel);
					// Shows count against limit, e.g. 3 ignores with a limit of 50 gives "(3/50)".
					section.sectionNumberLabel.text = string.Concat(new object[]
					{
						"(",
						section.grid.itemsCount,
						"/",
						this.maxIgnores,
						")"
					});
					break;
            }
            section.sectionTitleLayout.Reposition();
            section.UpdateFoldedSection();
            // The coroutine is started by name; it waits for invite animations to finish before
            // repositioning the tables.
            this.StartCoroutine("CallRepositionTables");
        }
    }

    /// <summary>
    /// Example: if Time.time is 5.3 and the threshold is 3, the refresh runs on this frame and on
    /// the next two frames (thresholds 4 and 5) before reaching 6; after that it runs about once
    /// per second.
    /// </summary>
    void Update() {
        if (Time.time > nextOnlineFriendUpdate) {
            nextOnlineFriendUpdate += 1;
            UpdateOnlineFriends();
        }
    }

    /// <summary>
    /// Walks the cached friends in the same order and with the same filter as the online section's
    /// fill loop. Row n therefore matches the nth online friend, which depends on the grid still
    /// having the rows from the last PopulateTable.
    /// </summary>
    void UpdateOnlineFriends()
    {
        UIFriendsListSection section = this.friendsListTable.transform.GetChild(1).GetComponent<UIFriendsListSection>();
        if (section != (UIFriendsListSection)null)
        {
            int n = 0;
            foreach (Friend friend in this.friends)
            {
                if (friend.isOnline && friend.displayName != null)
                {
                    UIFriendsListRow row = section.grid.transform.GetChild(n).GetComponent<UIFriendsListRow>();
                    // Rows marked STATIC already show fixed custom text. All other rows get a
                    // running play-time label, prefixed with the ruleset name when that text is
                    // non-empty.
                    if (row.userPresenceUpdate != UIFriendsListRow.UserPresenceUpdate.STATIC)
                    {
                        IGameMode gameMode;
                        if (friend.location != null && RegistrySingleton<GameModeProvider>.instance.TryGetGameMode(friend.location.gameModeId, out gameMode))
                        {
                            if (TextManager.Text(gameMode.gameModeTemplateRuleset.RulesetNameTextId) != string.Empty)
                            {
                                this.UpdateFriendPresenceTime(row.userStatus, friend, TextManager.Text(gameMode.gameModeTemplateRuleset.RulesetNameTextId));
                            }
                            else
                            {
                                this.UpdateFriendPresenceTime(row.userStatus, friend, string.Empty);
                            }
                        }
                        else
                        {
                            this.UpdateFriendPresenceTime(row.userStatus, friend, string.Empty);
                        }
                    }
                    // Same-faction friends can get a group invite but no challenge button; friends
                    // of another faction can get a challenge button but no group invite.
                    if (friend.faction == ClientServices.GetFactionClient(null))
                    {
                        this.UpdateOnlineFriendInviteButtonState(friend);
                        DataBindingManager.instance.SetValue<bool>("UIFriendsList." + friend.displayName + ".ChallengeButtonActive", false);
                    }
                    else
                    {
                        this.UpdateOnlineChallengeButtonState(friend);
                        DataBindingManager.instance.SetValue<bool>("UIFriendsList." + friend.displayName + ".GroupInviteButtonActive", false);
                    }
                    n++;
                }
            }
        }
    }

    /// <summary>
    /// Writes how long the friend has been playing, from location.timeStartedPlaying to now in UTC.
    /// With a prefix the label reads like "Ruleset 12:05"; otherwise the localized duration format
    /// is used. Nothing is written when the friend has no location.
    /// </summary>
    void UpdateFriendPresenceTime(UILabel presenceLabel, Friend friend, string other) {
        if(friend.location != null) {
            var elapsed = DateTime.UtcNow - friend.location.timeStartedPlaying;
            if (other != string.Empty) {
                if (presenceLabel != null) {
                    presenceLabel.text = other + " " + GetTimeMinutesAndSeconds(elapsed);
                }
            }
            else if (presenceLabel != null) {
                presenceLabel.text = string.Format(TextManager.Text(TextID.FriendPlayingDuration), GetTimeMinutesAndSeconds(elapsed));
            }
        }
    }

    /// <summary>
    /// Changes the binding only while the friends panel is active and the online section is
    /// unfolded; otherwise the binding keeps its previous value.
    /// </summary>
    void UpdateOnlineFriendInviteButtonState(Friend onlineFriend) {
        if (friendsListPanel != (UIPanel) null && friendsListPanel.gameObject.activeSelf && !this.friendsListTable.transform.GetChild(1).GetComponent<UIFriendsListSection>().folded) {
            // The button is disabled when there is no grouping user, when the friend is already in
            // the player's group (checked by normalized display name), or when the permission
            // component forbids group invites.
            if (ClientServices.GetGroupingUser() == (GroupingUser)null || ClientServices.GetGroupingUser().IsInGroupWith(DisplayNameValidator.ToNormalisedDisplayName(onlineFriend.displayName)) || !this._actionPermissionsComponent.CheckActionAllowed<LobbyGroupedToGroupedInvite.Request>()) {
                DataBindingManager.instance.SetValue<bool>("UIFriendsList." + onlineFriend.displayName + ".GroupInviteButtonActive", false);
            }
            else {
                DataBindingManager.instance.SetValue<bool>("UIFriendsList." + onlineFriend.displayName + ".GroupInviteButtonActive", true);
            }
        }
    }

    /// <summary>
    /// Same visibility guard as the invite button; the challenge button is enabled only for a group
    /// leader whose permissions allow starting a challenge.
    /// </summary>
    void UpdateOnlineChallengeButtonState(Friend onlineFriend) {
        if (friendsListPanel != (UIPanel) null && friendsListPanel.gameObject.activeSelf && !this.friendsListTable.transform.GetChild(1).GetComponent<UIFriendsListSection>().folded) {
            if(ClientServices.GetGroupingUser() == (GroupingUser)null || !ClientServices.GetGroupingUser().IsLeader || !this._actionPermissionsComponent.CheckActionAllowed<LobbyMatchmakingStartChallenge.Request>()) {
                DataBindingManager.instance.SetValue<bool>("UIFriendsList." + onlineFriend.displayName + ".ChallengeButtonActive", false);
            }
            else {
                DataBindingManager.instance.SetValue<bool>("UIFriendsList." + onlineFriend.displayName + ".ChallengeButtonActive", true);
            }
        }
    }

    /// <summary>
    /// Total minutes include the hours, and the Days component is not read. Example: 1 h 5 m 7 s
    /// gives 65 minutes and "65:07".
    /// </summary>
    string GetTimeMinutesAndSeconds(TimeSpan time) {
        timeInMins = time.Minutes + (time.Hours * 60);
        sb.Length = 0;
        sb.AppendFormat("{0:D2}:{1:D2}", timeInMins, time.Seconds);
        return sb.ToString();
    }

    /// <summary>
    /// With the default limit of 12, "LongPlayerName123" becomes "LongPlayerNa .."; names of 12
    /// characters or fewer are returned unchanged. Callers skip null names before calling.
    /// </summary>
    string ShortenDisplayName(string name) {
        return name.Length > this.maxDisplayNameSize ? name.Substring(0, this.maxDisplayNameSize) + " .." : name;
    }

    /// <summary>
    /// All buttons on the row are disabled at once so an invite cannot be answered twice while its
    /// animation plays.
    /// </summary>
    public void AcceptFriendInviteClicked(GameObject invite) {
        var buttons = invite.GetComponent<UIFriendsListRow>().GetComponentsInChildren<UIButton>();
        foreach(UIButton b in buttons) {
            b.isEnabled = false;
        }
        this.HandleFriendInvite(invite.GetComponent<UIInviteRow>(), true);
    }

    public void RejectFriendInviteClicked(GameObject invite) {
        var buttons = invite.GetComponent<UIFriendsListRow>().GetComponentsInChildren<UIButton>();
        foreach(UIButton b in buttons) {
            b.isEnabled = false;
        }
        this.HandleFriendInvite(invite.GetComponent<UIInviteRow>(), false);
    }

    /// <summary>
    /// Answers the last invite in the cache, the same one the invite toast in PopulateTable was
    /// raised for, then cancels the open toast.
    /// </summary>
    void LastFriendInvite(bool accepted) {
        this.SendInviteResponse(invites[this.invites.Count() - 1], accepted);
        EventDispatcher.instance.DispatchEvent(new CancelToastEvent(), true);
    }

    /// <summary>
    /// Called back by the toast. Every invite row whose userName exactly matches (ordinal,
    /// case-sensitive) is answered.
    /// </summary>
    public void ToastInviteResponse(string username, bool accept) {
        foreach (UIInviteRow row in this.friendsListTable.transform.GetChild(0).GetComponent<UIFriendsListSection>().grid.GetComponentsInChildren<UIInviteRow>()) {
            bool responsedToInvite = string.Equals(username, row.userName, StringComparison.Ordinal);
            if (responsedToInvite) {
                this.HandleFriendInvite(row, accept);
            }
        }
    }

    /// <summary>
    /// With the invites section unfolded, the row shows accept or reject feedback and plays its
    /// animation. The server is told only when the animation finishes, through
    /// DeleteInviteRowAndNotifyServer. With the section folded, the answer is sent at once.
    /// </summary>
    void HandleFriendInvite(UIInviteRow invite, bool accepted) {
        invite.inviteAccepted = accepted;
        if (!this.friendsListTable.children[0].GetComponent<UIFriendsListSection>().folded) {
            if (accepted) {
                invite.feedback.text = TextManager.Text(TextID.FriendRequestAccepted);
            }
            else {
                invite.feedback.text = TextManager.Text(TextID.FriendRequestRejected);
            }
            NGUITools.SetActive(invite.feedback.gameObject, true);
            Animation invitePanelAnimation = invite.transform.GetChild(0).GetComponent<Animation>();
            if (invitePanelAnimation) 
            {
                // Counted before playing so CallRepositionTables waits for this row to finish
                // animating before repositioning the table.
                animsPlaying++;
                ActiveAnimation anim = ActiveAnimation.Play(invitePanelAnimation, null, Direction.Forward, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
                anim.eventReceiver = this.gameObject;
                // NGUI calls this method by name on the receiver object when the animation
                // finishes.
                anim.callWhenFinished = "DeleteInviteRowAndNotifyServer";
            }
        }
        else {
            SendInviteResponse(invite.invite, invite.inviteAccepted);
        }
    }

    /// <summary>
    /// Runs when a row animation finishes. It sends the stored answer, destroys the row immediately
    /// and decrements the animation counter, then schedules a reposition.
    /// </summary>
    void DeleteInviteRowAndNotifyServer() {
        UIFriendsListSection section = this.friendsListTable.children[0].GetComponent<UIFriendsListSection>();
        // The animation lives on the row's first child (see HandleFriendInvite), so its parent is
        // the invite row.
        UIInviteRow invite = ((ActiveAnimation.current).animation).transform.parent.transform.GetComponent<UIInviteRow>();
        SendInviteResponse(invite.invite, invite.inviteAccepted);
        if (section != (UIFriendsListSection) null) {
            NGUITools.DestroyImmediate(invite.gameObject);
            animsPlaying--;
            this.StartCoroutine("CallRepositionTables");
        }
    }

    /// <summary>
    /// Posts the local chat confirmation, then calls the matching accept or reject on the friend
    /// component.
    /// </summary>
    void SendInviteResponse(FriendInvite invite, bool accepted) {
        if(accepted) {
            ClientServices.GetChat().LocalSystemMessage(
                string.Format(TextManager.Text(TextID.ChatBoxFriendYouAccepted), invite.displayName),
                invite.displayName, SystemMessageType.All);
            this.FriendDataComponent.AcceptFriendInvite(invite);
        }
        else {
            ClientServices.GetChat().LocalSystemMessage(
                string.Format(TextManager.Text(TextID.ChatBoxFriendInvitationDeclined), invite.displayName),
                invite.displayName, SystemMessageType.All);
            this.FriendDataComponent.RejectFriendInvite(invite);
        }
        // Hides the invite toast for this inviter; the name is normalized so it matches the key
        // the toast was raised with.
        EventDispatcher.instance.DispatchEvent(new HideToastEvent(){toastType = TUUIToastPopUp.ToastType.friendInvite, inviter = DisplayNameValidator.ToNormalisedDisplayName(invite.displayName)}, true);
    }

    /// <summary>
    /// Turns a friend-request result into a chat line and a short feedback text. The feedback
    /// replaces the input box text only when sendInputResponseText is true. The box is then
    /// deselected, and ClearInput blocks submissions for two seconds before emptying it.
    /// </summary>
    void HandleInviteResponse(SendFriendInviteResponse response, string name, bool sendInputResponseText) {
        // Fallback text from the enum name, e.g. SERVICE_UNAVAILABLE becomes "SERVICE
        // UNAVAILABLE"; each case below replaces it with localized text, so only values not listed
        // keep it.
        string input = response.ToString().Replace("_", " ");
        switch (response) {
            case SendFriendInviteResponse.SUCCESS:
                ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxFriendUserAdd), name), name, SystemMessageType.All);
                input = TextManager.Text(TextID.ChatBoxFriendUserAddShort);
                break;
            case SendFriendInviteResponse.NAME_INVALID:
                ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxAllUsernameNotFound), name), name, SystemMessageType.All);
                input = TextManager.Text(TextID.ChatBoxAllUsernameNotFoundShort);
                break;
            case SendFriendInviteResponse.ALREADY_A_FRIEND:
                ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxFriendDuplicateRequest), name),name, SystemMessageType.All);
                input = TextManager.Text(TextID.ChatBoxFriendDuplicateRequestShort);
                break;
            case SendFriendInviteResponse.ON_IGNORE_LIST:
                ClientServices.GetChat().LocalSystemMessage(TextManager.Text(TextID.ChatBoxFriendCannotInviteIgnored), (string) null, SystemMessageType.All);
                input = TextManager.Text(TextID.ChatBoxFriendCannotInviteIgnoredShort);
                break;
            case SendFriendInviteResponse.INVITE_CURRENTLY_IN_PROGRESS:
                ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxFriendPlayerInvitationInProgress), name), name, SystemMessageType.All);
                input = TextManager.Text(TextID.ChatBoxFriendPlayerInvitationInProgressShort);
                break;
            case SendFriendInviteResponse.IS_SELF:
                ClientServices.GetChat().LocalSystemMessage(TextManager.Text(TextID.ChatBoxFriendSelfAdd), (string) null, SystemMessageType.All);
                input = TextManager.Text(TextID.ChatBoxFriendSelfAddShort);
                break;
            case SendFriendInviteResponse.HAS_MATCHING_INVITE:
                ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxFriendPlayerInvitationInProgress), name), name, SystemMessageType.All);
                input = TextManager.Text(TextID.ChatBoxFriendPlayerInvitationInProgressShort);
                break;
            case SendFriendInviteResponse.NOT_ENOUGH_SPACE:
                // The limit in this message is the cached maxFriends from the last friends
                // refresh.
                ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxFriendLimitReached), this.maxFriends.ToString()), (string) null, SystemMessageType.All);
                input = TextManager.Text(TextID.ChatBoxFriendLimitReachedShort);
                break;
            case SendFriendInviteResponse.SERVICE_UNAVAILABLE:
                ClientServices.GetChat().LocalSystemMessage(TextManager.Text(TextID.ChatBoxFriendCannotConnect), (string) null, SystemMessageType.All);
                input = TextManager.Text(TextID.ChatBoxSystemServerUnavailable);
                break;
        }
        if (sendInputResponseText) {
            DataBindingManager.instance.SetValue<string>("UIFriendsList.InputBoxText", input);
        }
        DataBindingManager.instance.SetValue<bool>("UIFriendsList.InputBoxSelected", false);
        StartCoroutine(ClearInput(2));
    }

    /// <summary>
    /// Reads the UIInput next to the clicked button, a sibling under the same parent.
    /// </summary>
    public void AddFriendButtonClicked() {
        var inputstring = UIButton.current.transform.parent.GetComponentInChildren<UIInput>().value;
        this.OnSubmitInput(inputstring);
    }

    /// <summary>
    /// The row object's name is used as the friend's display name; its remove button is deactivated
    /// through the name-keyed binding before the request is made.
    /// </summary>
    public void RemoveFriendButtonClicked(GameObject friend) {
        DataBindingManager.instance.SetValue<bool>("UIFriendsList." + friend.name + ".RemoveFriendButtonActive", false);
        this.RemoveFriend(friend.name);
    }

    /// <summary>
    /// The offline row's userName may be the "Unavailable #id" placeholder when the display name
    /// was empty.
    /// </summary>
    public void OfflinePanelRemoveFriendButtonClicked() {
        UIButton.current.isEnabled = false;
        this.RemoveFriend(UIButton.current.transform.parent.GetComponent<UIFriendsListRow>().userName);
    }

    public void AddFriendEnterKeyPressed() {
        OnSubmitInput(UIInput.current.value);
    }

    /// <summary>
    /// Empty input, and input during the clear-input delay, is ignored; otherwise the active tab
    /// decides between a friend request and an ignore.
    /// </summary>
    public void OnSubmitInput(string input) {
        if (input != string.Empty && !clearInput) {
            if (!sendInputTextToIgnoreList) {
                SendFriendRequest(input, true);
            }
            else {
                AddIgnore(input, true);
            }
        }
    }

    /// <summary>
    /// The reply arrives through the callback. The lambda captures name and the flag so the handler
    /// can report which player the result concerns.
    /// </summary>
    void SendFriendRequest(string name, bool sendInputResponseText = true) {
        FriendDataComponent.SendFriendInvite(name, delegate(SendFriendInviteResponse response) {
            HandleInviteResponse(response, name, sendInputResponseText);
        });
    }

    /// <summary>
    /// Removal returns its result directly. Only SUCCESS and NOT_A_FRIEND post a chat line; other
    /// results are not reported.
    /// </summary>
    void RemoveFriend(string name) {
        RemoveFriendResponse remove = FriendDataComponent.RemoveFriend(name);
        switch(remove)
        {
            case RemoveFriendResponse.SUCCESS:
                ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxFriendPlayerRemoved), name), name, SystemMessageType.All);
                break;
            case RemoveFriendResponse.NOT_A_FRIEND:
                ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxFriendNotInList), name), name, SystemMessageType.All);
                break;
        }
    }

    /// <summary>
    /// Asynchronous like SendFriendRequest; the result goes to HandleIgnoreResponse with the
    /// captured name and flag.
    /// </summary>
    void AddIgnore(string name, bool sendInputResponseText = true)
    {
        IgnoreDataComponent.AddIgnore(name, delegate(AddIgnoreResponse response)
        {
            this.HandleIgnoreResponse(response, name, sendInputResponseText);
        });
    }

    /// <summary>
    /// Disables the row's buttons first so the same entry cannot be removed twice, then removes by
    /// the row's userName.
    /// </summary>
    public void RemoveIgnoreButtonClicked(GameObject ignore)
    {
        UIButton[] componentsInChildren = ignore.GetComponent<UIFriendsListRow>().GetComponentsInChildren<UIButton>();
        foreach (UIButton uIButton in componentsInChildren)
        {
            uIButton.isEnabled = false;
        }
        string name = ignore.GetComponent<UIFriendsListRow>().userName;
        this.RemoveIgnore(name);
    }

    /// <summary>
    /// Removal returns its result directly; only SUCCESS and NOT_AN_IGNORE post a chat line.
    /// </summary>
    void RemoveIgnore(string name) {
        RemoveIgnoreResponse remove = IgnoreDataComponent.RemoveIgnore(name);
        switch(remove)
        {
            case RemoveIgnoreResponse.SUCCESS:
                ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxIgnoreUserRemoved), name), name, SystemMessageType.All);
				break;
			case RemoveIgnoreResponse.NOT_AN_IGNORE:
				ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxNotOnIgnoreList), name), name, SystemMessageType.All);
				break;
        }
    }

	/// <summary>
	/// Ignore counterpart of HandleInviteResponse. It uses the same input-box handling and the same
	/// two-second ClearInput delay; the limit message uses the cached maxIgnores.
	/// </summary>
	void HandleIgnoreResponse(AddIgnoreResponse response, string name, bool sendInputResponseText)
	{
		string input = response.ToString().Replace("_", " ");
		switch (response)
		{
		case AddIgnoreResponse.SUCCESS:
			ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxIgnoreUser), name), name, SystemMessageType.All);
			input = TextManager.Text(TextID.ChatBoxIgnoreUserShort);
			break;
		case AddIgnoreResponse.NAME_INVALID:
			ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxAllUsernameNotFound), name), name, SystemMessageType.All);
			input = TextManager.Text(TextID.ChatBoxAllUsernameNotFoundShort);
			break;
		case AddIgnoreResponse.ALREADY_AN_IGNORE:
			ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxFriendPlayerAlreadyIgnored), name), name, SystemMessageType.All);
			input = TextManager.Text(TextID.ChatBoxFriendPlayerAlreadyIgnoredShort);
			break;
		case AddIgnoreResponse.IGNORE_CURRENTLY_IN_PROGRESS:
			ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxFriendPlayerIgnoreInProgress), name), name, SystemMessageType.All);
			input = TextManager.Text(TextID.ChatBoxFriendPlayerIgnoreInProgressShort);
			break;
		case AddIgnoreResponse.IS_SELF:
			ClientServices.GetChat().LocalSystemMessage(TextManager.Text(TextID.ChatBoxIgnoreSelfAdd), null, SystemMessageType.All);
			input = TextManager.Text(TextID.ChatBoxIgnoreSelfAddShort);
			break;
		case AddIgnoreResponse.IS_FRIEND:
			ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxIgnoreFriend), name), name, SystemMessageType.All);
			input = TextManager.Text(TextID.ChatBoxIgnoreFriendShort);
			break;
		case AddIgnoreResponse.IS_IN_GROUP:
			ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxIgnoreGroup), name), name, SystemMessageType.All);
			input = TextManager.Text(TextID.ChatBoxIgnoreGroupShort);
			break;
		case AddIgnoreResponse.NOT_ENOUGH_SPACE:
			ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxFriendIgnoreLimitReached), this.maxIgnores.ToString()), null, SystemMessageType.All);
			input = TextManager.Text(TextID.ChatBoxFriendIgnoreLimitReachedShort);
			break;
		case AddIgnoreResponse.SERVICE_UNAVAILABLE:
			ClientServices.GetChat().LocalSystemMessage(TextManager.Text(TextID.ChatBoxFriendCannotConnect), null, SystemMessageType.All);
			input = TextManager.Text(TextID.ChatBoxSystemServerUnavailable);
			break;
		}
		if (sendInputResponseText)
		{
			DataBindingManager.instance.SetValue<string>("UIFriendsList.InputBoxText", input);
		}
		DataBindingManager.instance.SetValue<bool>("UIFriendsList.InputBoxSelected", false);
		base.StartCoroutine(this.ClearInput(2f));
	}

    public void InviteToGroupButtonClicked(GameObject friend) {
        this.GroupComponent.InviteToGroup(friend.name);
    }

    /// <summary>
    /// Makes sure the chat UI is cached, then opens a private conversation with the row's name.
    /// </summary>
    public void PrivateMessageButtonClicked(GameObject friend) {
        this.TryGetChatComponent();
        this.m_UIChat.SelectAndPopulatePrivate(friend.name);
    }

    /// <summary>
    /// The name is kept in a field, and the callback passes that field to HandleChallengeResponse.
    /// false keeps the input box untouched.
    /// </summary>
    public void ChallengeButtonClicked(GameObject friend) {
        lastChallengeeDisplayName = friend.name;
        this.ChallengeComponent.SendChallengeInvite(lastChallengeeDisplayName, delegate(SendChallengeInviteResponse response){
            HandleChallengeResponse(response, lastChallengeeDisplayName, false);
        });
    }

    /// <summary>
    /// Maps each challenge result to a chat line; any value not listed falls through to the same
    /// server-unavailable text as SERVICE_UNAVAILABLE.
    /// </summary>
    void HandleChallengeResponse(SendChallengeInviteResponse response, string name, bool sendInputResponseText) {
        Debug.Log("challenge response debug: " + response);
        switch (response)
        {
            case SendChallengeInviteResponse.SUCCESS:
                ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxChallengeUserInvite), name), null, SystemMessageType.All);
                break;
            case SendChallengeInviteResponse.SENDER_CHALLENGE_IN_PROGRESS:
                ClientServices.GetChat().LocalSystemMessage(TextManager.Text(TextID.ChatBoxChallengeYouInProgress), null, SystemMessageType.All);
                break;
            case SendChallengeInviteResponse.RECEIVER_CHALLENGE_IN_PROGRESS:
                ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxChallengeInProgress), new object[0]), name, SystemMessageType.All);
                break;
            case SendChallengeInviteResponse.NAME_INVALID:
                ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxAllUsernameNotFound), name), null, SystemMessageType.All);
                break;
            case SendChallengeInviteResponse.IS_SELF:
                ClientServices.GetChat().LocalSystemMessage(TextManager.Text(TextID.ChatBoxChallengeSelfAdd), null, SystemMessageType.All);
                break;
            case SendChallengeInviteResponse.SENDER_NOT_IN_SOCIAL_INSTANCE:
                ClientServices.GetChat().LocalSystemMessage(TextManager.Text(TextID.ChatBoxChallengeInviteYouInMatch), null, SystemMessageType.All);
                break;
            case SendChallengeInviteResponse.RECEIVER_NOT_IN_SOCIAL_INSTANCE:
                ClientServices.GetChat().LocalSystemMessage(TextManager.Text(TextID.ChatBoxChallengeInvitePlayerInMatch), null, SystemMessageType.All);
                break;
            case SendChallengeInviteResponse.SENDER_NOT_GROUP_LEADER:
                ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxChallengeCancelledYouSendYouNotLeader), name), null, SystemMessageType.All);
                break;
            case SendChallengeInviteResponse.RECEIVER_NOT_GROUP_LEADER:
                ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxChallengeCancelledYouSendReceiverNotLeader), name), null, SystemMessageType.All);
                break;
            case SendChallengeInviteResponse.SENDER_IN_MATCHMAKING:
                ClientServices.GetChat().LocalSystemMessage(TextManager.Text(TextID.ChatBoxChallengeInviteBlockedMatchmaking), null, SystemMessageType.All);
                break;
            case SendChallengeInviteResponse.RECEIVER_IN_MATCHMAKING:
                ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxChallengeInviteDeclinedMatchmaking), name), null, SystemMessageType.All);
                break;
            case SendChallengeInviteResponse.RECEIVER_SAME_FACTION:
                ClientServices.GetChat().LocalSystemMessage(TextManager.Text(TextID.ChatBoxChallengeSameFaction), null, SystemMessageType.All);
                break;
            case SendChallengeInviteResponse.RECEIVER_OFFLINE:
                ClientServices.GetChat().LocalSystemMessage(string.Format(TextManager.Text(TextID.ChatBoxChallengeReceiverOffline), name), null, SystemMessageType.All);
                break;
            case SendChallengeInviteResponse.SERVICE_UNAVAILABLE:
                ClientServices.GetChat().LocalSystemMessage(TextManager.Text(TextID.ChatBoxSystemServerUnavailable), null, SystemMessageType.All);
                break;
            default:
                ClientServices.GetChat().LocalSystemMessage(TextManager.Text(TextID.ChatBoxSystemServerUnavailable), null, SystemMessageType.All);
                break;
         }
    }

	/// <summary>
	/// Raises clearInput, waits until the summed frame times reach timeToWait seconds, then lowers
	/// it and empties the input box binding.
	/// </summary>
	private IEnumerator ClearInput(float timeToWait)
	{
        this.clearInput = true;
        for (float timer = 0f;  timer < timeToWait; timer += Time.deltaTime) {
            yield return null;
        }
        this.clearInput = false;
        DataBindingManager.instance.SetValue<string>("UIFriendsList.InputBoxText", string.Empty);
	}

	/// <summary>
	/// Yields each frame while invite animations are playing, so rows are destroyed before the
	/// tables are laid out.
	/// </summary>
	private IEnumerator CallRepositionTables()
	{
        while (this.animsPlaying > 0) {
            yield return null;
        }
        this.RepositionTables();
	}

    /// <summary>
    /// Repositions both tables and refreshes their scroll bars; each part is skipped when its
    /// reference is missing.
    /// </summary>
    public void RepositionTables() {
        if (this.friendsListTable) {
            this.friendsListTable.Reposition();
        }
        if (friendsListPanel != (UIPanel) null) {
            friendsListPanel.GetComponent<UIScrollView>().UpdateScrollbars(true);
        }
        if (this.ignoreListTable) {
            this.ignoreListTable.Reposition();
        }
        if (ignoreListPanel != (UIPanel) null) {
            ignoreListPanel.GetComponent<UIScrollView>().UpdateScrollbars(true);
        }
    }

    /// <summary>
    /// When called from code or another toggle, it turns this toggle on first. When the toggle is
    /// on, it saves Friends as the open tab, routes typed names to friend requests and repositions
    /// the layout; turning the toggle off changes nothing here.
    /// </summary>
    public void TabFriendsList()
    {
        if (UIToggle.current != friendsListToggleButton)
        {
            friendsListToggleButton.value = true;
        }
        if (friendsListToggleButton.value)
        {
            RegistrySingleton<SocialRightSaveState>.instance.openFriendsListTab = SocialRightSaveState.OpenFriendsListTab.Friends;
            this.sendInputTextToIgnoreList = false;
            this.RepositionTables();
            friendsListTable.transform.GetChild(0).GetComponent<UIFriendsListSection>().sectionTitleLayout.Reposition();
        }
    }

	/// <summary>
	/// Mirror of TabFriendsList for the ignore tab: saves Ignores as the open tab and routes typed
	/// names to AddIgnore.
	/// </summary>
	public void TabIgnoreList()
	{
		if (UIToggle.current != ignoreListToggleButton)
		{
			ignoreListToggleButton.value = true;
		}
		if (ignoreListToggleButton.value)
		{
			RegistrySingleton<SocialRightSaveState>.instance.openFriendsListTab = SocialRightSaveState.OpenFriendsListTab.Ignores;
			this.sendInputTextToIgnoreList = true;
			this.RepositionTables();
			this.ignoreListTable.transform.GetChild(0).GetComponent<UIFriendsListSection>().sectionTitleLayout.Reposition();
		}
	}

    #endregion
}

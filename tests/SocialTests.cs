/*
 * Each test builds a social screen by hand from new GameObjects, wires the fields its component
 * reads, and then fires the UI callback a click or text entry would fire. It then checks what
 * followed: the RPCs the game server recorded after a snapshot taken just before the action, or
 * the URLs the engine opened, or the chat messages. The signed-in character is changed through
 * TestGame.SyncCharacter, and the ini file and chat are shared with other tests. Each test puts
 * these back in its finally block.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The social screens of the signed-in client: friends list, group panel, report screen, recruit toast.
public class SocialTests
{
    // Friends list (UIFriendsList.OnSubmitInput -> ClientFriendListComponent): the player's own name, in any case,
    // is refused on the client; another name reaches the server as SendFriendInvite.
    [Fact]
    public void AFriendInviteReachesTheServerAndTheOwnNameIsRefused()
    {
        // The test needs a signed-in client, so it stops here if there is none rather than failing
        // inside the screen.
        Assert.NotNull(TestGame.User);
        Assert.NotNull(RegistrySingleton<Chat>.instance);   // the client scene's registry holds the chat
        // The current limit is kept so the finally block can sync it back after the test sets 5.
        int maxFriends = TestGame.Character.maxFriendCount;
        TestGame.SyncCharacter(c => c.maxFriendCount = 5);
        GameObject screen = new GameObject("UIFriendsList");
        // Components added to an inactive object do not run Awake or OnEnable until it is
        // activated, so every field below is set before the screen first runs.
        screen.SetActive(false);
        UIFriendsList friends = screen.AddComponent<UIFriendsList>();
        friends.friendsListTable = new GameObject("FriendsTable").AddComponent<UIFriendsListTable>();
        friends.friendsListTable.transform.parent = screen.transform;
        // The friends table gets three sections and the ignore table gets one, each built by
        // Section with its child widgets.
        foreach (string name in new[] { "FoldableSection0", "FoldableSection1", "FoldableSection2" })
            Section(friends.friendsListTable.transform, name);
        friends.ignoreListTable = new GameObject("IgnoreTable").AddComponent<UITable>();
        friends.ignoreListTable.transform.parent = screen.transform;
        Section(friends.ignoreListTable.transform, "FoldableSectionIgnore");
        friends.friendsListToggleButton = new GameObject("FriendsTab").AddComponent<UIToggle>();
        friends.ignoreListToggleButton = new GameObject("IgnoreTab").AddComponent<UIToggle>();
        // The chained assignment puts both tab toggles under the screen, so destroying the screen
        // removes them too.
        friends.friendsListToggleButton.transform.parent = friends.ignoreListToggleButton.transform.parent = screen.transform;
        try
        {
            screen.SetActive(true);
            // A condition that is never true makes RunUntil just run the engine for the given
            // time, which lets the newly activated screen settle.
            EngineHost.RunUntil(() => false, 0.3);
            // SentSince looks only at RPCs received after this snapshot, so calls from earlier
            // tests or setup are not counted.
            GameServer.ReceivedRpc[] before = TestGame.Game.ReceivedRpcs;
            friends.OnSubmitInput("PLAYER");
            // The half-second argument gives a refused invite time to show up if it were sent.
            // Null means nothing named SendFriendInvite arrived.
            Assert.Null(TestGame.SentSince(before, "SendFriendInvite", 0.5));

            EngineHost.RunUntil(() => false, 2.5);   // the answer stays in the input box for two seconds
            friends.OnSubmitInput("Wingman");
            // Only the typed name is sent, as the single argument.
            Assert.Equal(new object[] { "Wingman" }, TestGame.SentSince(before, "SendFriendInvite")?.args);
            // The server replies on the user's view with SUCCESS, and the following run lets the
            // client handle that reply before the screen is destroyed.
            TestGame.Game.SendRPC(TestGame.UserViewID, "SendFriendInviteResp", SendFriendInviteResponse.SUCCESS);
            EngineHost.RunUntil(() => false, 0.3);
        }
        finally
        {
            // Destroying the screen also destroys the tables, sections and tabs parented under it.
            Object.Destroy(screen);
            TestGame.SyncCharacter(c => c.maxFriendCount = maxFriends);
        }
    }

    // Group panel (TUUIGroupingKickButton -> TUUIGrouping.OnKickRequest -> GroupingUserClient.KickGroupMember): the
    // leader's kick of a member reaches the server with the member's name; a member who does not lead kicks no one.
    [Fact]
    public void TheLeadersKickReachesTheServerAndAMembersIsRefused()
    {
        Assert.NotNull(TestGame.User);
        GameObject screen = new GameObject("UIGrouping");
        screen.AddComponent<TUUIGrouping>();
        // The button is a child of the grouping screen.
        TUUIGroupingKickButton kick = new GameObject("KickButton").AddComponent<TUUIGroupingKickButton>();
        kick.transform.parent = screen.transform;
        // Slot 3 picks the third name of the group. With Player, Wingman, Scout that is Scout.
        kick.slot = 3;
        try
        {
            // Wingman is listed first and so leads. The signed-in Player is only a member, so the
            // click below must send nothing.
            TestGame.SyncCharacter(c => c.groupInfo = TestGame.Group("Wingman", "Player", "Scout"));
            EngineHost.RunUntil(() => false, 0.3);
            GameServer.ReceivedRpc[] before = TestGame.Game.ReceivedRpcs;
            // SendMessage calls the button's OnClick handler the same way a UI click would.
            kick.SendMessage("OnClick");
            Assert.Null(TestGame.SentSince(before, "KickGroupMember", 0.5));

            // Player is now listed first and so leads the same three-member group.
            TestGame.SyncCharacter(c => c.groupInfo = TestGame.Group("Player", "Wingman", "Scout"));
            kick.SendMessage("OnClick");
            // Slot 3 is Scout, and the name reaches the server lower-cased as "scout".
            Assert.Equal(new object[] { "scout" }, TestGame.SentSince(before, "KickGroupMember")?.args);
        }
        finally
        {
            Object.Destroy(screen);
            // An empty GroupInfo leaves the character in no group for later tests.
            TestGame.SyncCharacter(c => c.groupInfo = new GroupInfo());
        }
    }

    // Report screen (TUUIReportPlayer): a reason that asks before ignoring shows the question first and sends
    // nothing; answering No still sends the report to the server as SendOffenceReport, with that reason's offence.
    [Fact]
    public void AReportReachesTheServerAfterTheIgnoreQuestion()
    {
        Assert.NotNull(TestGame.User);
        // The reported player's name is read from the data store. It comes back as the first
        // argument of SendOffenceReport.
        TUUIDataStore.instance.SetValue<string>("ReportPlayer.Playername", "Wingman");
        GameObject screen = new GameObject("UIReportPlayer");
        screen.SetActive(false);
        TUUIReportPlayer report = screen.AddComponent<TUUIReportPlayer>();
        report.popupList = screen.AddComponent<TUUIPopupList>();
        report.mainAssetAlphaTween = screen.AddComponent<TweenAlpha>();
        report.popupAssetAlphaTween = screen.AddComponent<TweenAlpha>();
        report.dropDownArrow = new GameObject("Arrow");
        report.dropDownListLabel = screen.AddComponent<UILabel>();
        report.SendBackground = screen.AddComponent<UIButton>();
        // Reason 0 both adds the player to the ignore list and asks for confirmation first, and
        // that is what makes SendClick stop at the question.
        report.offenceType[0] = OffenceType.OFFENSIVE_NAME;
        report.AddToIgnore[0] = report.ConfirmAddingToIgnoreList[0] = true;
        try
        {
            screen.SetActive(true);
            EngineHost.RunUntil(() => false, 0.3);
            GameServer.ReceivedRpc[] before = TestGame.Game.ReceivedRpcs;
            report.SendMessage("SendClick");
            Assert.Null(TestGame.SentSince(before, "SendOffenceReport", 0.5));
            // Answering No skips only the ignoring. The report is still sent with the name, reason
            // 0's offence and an empty third argument.
            report.SendMessage("PopUpNoClick");
            Assert.Equal(new object[] { "Wingman", OffenceType.OFFENSIVE_NAME, "" }, TestGame.SentSince(before, "SendOffenceReport")?.args);
        }
        finally
        {
            Object.Destroy(screen);
            // The arrow was created as its own root object rather than under the screen, so it has
            // to be destroyed separately.
            Object.Destroy(report.dropDownArrow);
        }
    }

    // Recruit toast (TUUIToastPopupRecruitFriend -> Hooks.OpenURL): the recruit link opens, and is refused once its
    // site is named in the mod's BlockedLinks setting (any case).
    [Fact]
    public void TheRecruitLinkIsRefusedWhenItsSiteIsBlocked()
    {
        string ini = Path.Combine(TestGame.Folder, "tfu_mod.ini");
        // The whole file text is kept so the finally block can restore it exactly.
        string settings = File.ReadAllText(ini);
        try
        {
            // This first list does not name the recruit link's site, so the link must open.
            TestGame.Setting("BlockedLinks", "blocked.example");
            new GameObject("RecruitToast").AddComponent<TUUIToastPopupRecruitFriend>().SendMessage("OnRecruitClick");
            Assert.Contains(EngineHost.OpenedUrls, u => u.Contains("game-community.example"));
            // The count before the second click shows whether that click opened anything.
            int opened = EngineHost.OpenedUrls.Count;

            // The list is comma-separated and the site's entry is in mixed case. It still blocks
            // the lower-case link, so the count must not grow.
            TestGame.Setting("BlockedLinks", "blocked.example, Game-Community.example");
            new GameObject("RecruitToast").AddComponent<TUUIToastPopupRecruitFriend>().SendMessage("OnRecruitClick");
            Assert.Equal(opened, EngineHost.OpenedUrls.Count);
        }
        finally
        {
            File.WriteAllText(ini, settings);
            // The file is restored first and then the mod reloads its config, so its in-memory
            // settings match the file again.
            TFUMod.Config.Load();
        }
    }

    /// <summary>
    /// Section builds one foldable section with every widget field UIFriendsListSection reads. The
    /// title layout sits on the section's own object, and the other widgets become its children, so
    /// destroying the table removes them all.
    /// </summary>
    static void Section(Transform table, string name)
    {
        UIFriendsListSection section = new GameObject(name).AddComponent<UIFriendsListSection>();
        section.transform.parent = table;
        section.sectionTitleLayout = section.gameObject.AddComponent<UITable>();
        section.sectionTitleLabel = new GameObject("Title").AddComponent<UILabel>();
        section.sectionNumberLabel = new GameObject("Number").AddComponent<UILabel>();
        section.grid = new GameObject("Grid").AddComponent<TUUIGrid>();
        section.sectionBG = new GameObject("Background").AddComponent<UISprite>();
        section.foldButton = new GameObject("Fold").AddComponent<UIButton>();
        foreach (Component part in new Component[] { section.sectionTitleLabel, section.sectionNumberLabel, section.grid, section.sectionBG, section.foldButton })
            part.transform.parent = section.transform;
    }

    // Friends list (UIFriendsList, refreshed by ClientFriendListComponent.OnFriendsChanged): a friend who stays online
    // across two refreshes, goes offline and comes online again is announced in the chat the second time too.
    [Fact]
    public void AFriendIsAnnouncedEachTimeHeComesOnline()
    {
        Assert.NotNull(TestGame.User);
        // The current friend list is kept so the finally block can sync it back.
        Friend[] before = TestGame.Character.friendList;
        GameObject screen = new GameObject("UIFriendsList");
        screen.SetActive(false);
        UIFriendsList friends = screen.AddComponent<UIFriendsList>();
        friends.friendsListTable = new GameObject("FriendsTable").AddComponent<UIFriendsListTable>();
        friends.friendsListTable.transform.parent = screen.transform;
        foreach (string name in new[] { "FoldableSection0", "FoldableSection1", "FoldableSection2" })
            Section(friends.friendsListTable.transform, name);
        friends.ignoreListTable = new GameObject("IgnoreTable").AddComponent<UITable>();
        friends.ignoreListTable.transform.parent = screen.transform;
        Section(friends.ignoreListTable.transform, "FoldableSectionIgnore");
        friends.friendsListToggleButton = new GameObject("FriendsTab").AddComponent<UIToggle>();
        friends.ignoreListToggleButton = new GameObject("IgnoreTab").AddComponent<UIToggle>();
        friends.friendsListToggleButton.transform.parent = friends.ignoreListToggleButton.transform.parent = screen.transform;
        UIFriendsListRow row = new GameObject("FriendRow").AddComponent<UIFriendsListRow>();
        row.userNameLabel = row.gameObject.AddComponent<UILabel>();
        row.userStatus = new GameObject("Status").AddComponent<UILabel>();
        row.userStatus.transform.parent = row.transform;
        new GameObject("RemoveFriendButton").AddComponent<UIButton>().transform.parent = row.transform;
        // Passing true includes inactive sections, so every section, including the ignore one,
        // uses this row as its row prefab.
        foreach (UIFriendsListSection section in screen.GetComponentsInChildren<UIFriendsListSection>(true))
            section.rowPrefab = row.transform;
        // The chat is fetched before the try block so the finally block can remove the messages
        // this test causes.
        Chat chat = IGameUI.GetChat();
        try
        {
            screen.SetActive(true);
            EngineHost.RunUntil(() => false, 0.3);
            // Skywarp appears online, stays online through a faction-only change, and then goes
            // offline.
            TestGame.SyncCharacter(c => c.friendList = new[] { new Friend { id = 7, displayName = "Skywarp", isOnline = true } });
            TestGame.SyncCharacter(c => c.friendList[0].faction = Faction.AUTOBOT);
            TestGame.SyncCharacter(c => c.friendList[0].isOnline = false);
            // Earlier announcements are removed, so the assertion can only pass on a message
            // produced by the next sync.
            chat.GetMessages().RemoveAll(m => m.fromString == "Skywarp");
            TestGame.SyncCharacter(c => c.friendList[0].isOnline = true);
            Assert.Contains(chat.GetMessages(), m => m.fromString == "Skywarp");
        }
        finally
        {
            Object.Destroy(screen);
            Object.Destroy(row.gameObject);
            TestGame.SyncCharacter(c => c.friendList = before);
            // Announcements made while the friend list is restored are removed too, so later tests
            // start without them.
            chat.GetMessages().RemoveAll(m => m.fromString == "Skywarp");
        }
    }
}

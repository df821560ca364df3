using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ChatTests
{
    // A muted character's line is not sent: TUUIChat asks the mod's hook first, and the hook puts
    // the mute notice into the game's chat instead.
    [Fact]
    public void AMutedCharactersLineIsRefusedWithTheMuteNotice()
    {
        Assert.NotNull(TestGame.Folder);
        // No client is logging in here: drop what earlier logins left waiting for the network user.
        typeof(NetworkUserSingleton).GetField("OnNetworkUserReady", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(null, null);
        GameObject user = new GameObject("user");
        NetworkUserClient client = user.AddComponent<NetworkUserClient>();
        NetworkUserClientState state = user.AddComponent<NetworkUserClientState>();
        state.Character.mutedUntil = DateTime.UtcNow.AddMinutes(30);
        NetworkUserClient previous = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser = client;

        Chat chat = RegistrySingleton<Chat>.instance;
        TUUIChat window = new GameObject("chat window").AddComponent<TUUIChat>();
        window.chatComponent = chat;

        // A private line: when sent, it is also written into the chat as the player's own line.
        window.SendChat("/w friend hello there");

        string[] lines = chat.GetMessages().Select(m => m.text).ToArray();
        Assert.Contains("You are muted for 30 more minutes.", lines);
        Assert.DoesNotContain(lines, l => l.Contains("hello there"));
        RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser = previous;   // the signed-in client's, if any
        UnityEngine.Object.Destroy(user);
        UnityEngine.Object.Destroy(window.gameObject);
    }

    // Messages the server sends to the signed-in client reach the chat window: a private one gets its line and its
    // tab, and /r answers its sender; a system one is shown on the system tab; a group one is drawn by the window.
    [Fact]
    public void ServerMessagesShowInTheChatAndReplyGoesToTheSender()
    {
        Assert.NotNull(TestGame.User);
        Chat chat = RegistrySingleton<Chat>.instance;
        TUUIChatData saved = chat.chatUIData;
        chat.chatUIData = new TUUIChatData();
        GameObject root = new GameObject("chat window");
        root.SetActive(false);
        TUUIChat window = root.AddComponent<TUUIChat>();
        TUUIPrivateChat tabs = root.AddComponent<TUUIPrivateChat>();
        window.chatComponent = chat;
        window.privateChat = tabs;
        tabs.chatComponent = window;
        tabs.tabList = new GameObject("tab list");
        tabs.privateFrame = new GameObject("private frame");
        tabs.helpTextPrivate = new GameObject("help text");
        tabs.unreadCountLabelPrivate = tabs.tabList.AddComponent<UILabel>();
        tabs.tabPrefab = new GameObject("tab");
        TUUIPrivateChatComponent tab = tabs.tabPrefab.AddComponent<TUUIPrivateChatComponent>();
        tab.playerName = tabs.tabPrefab.AddComponent<UILabel>();
        tab.widthGuide = tabs.tabPrefab.AddComponent<UIWidget>();
        tab.unreadIcon = tabs.tabPrefab.AddComponent<UISprite>();
        window.messageTable = TestGame.Child(root, "table", typeof(UITable)).GetComponent<UITable>();
        window.messagePrefab = new GameObject("line");
        window.messagePrefab.AddComponent<TUUIChatMessage>().label = window.messagePrefab.AddComponent<UILabel>();
        root.SetActive(true);
        EngineHost.Frame();

        TestGame.Game.SendRPC(TestGame.UserViewID, "ReceivePrivateMessage", "Wingman", "Player", "well played");
        Assert.True(EngineHost.RunUntil(() => chat.chatUIData.privateChatTabs.Any(t => t.name == "Wingman" && t.unreadCount == 1), 5));
        Assert.Contains(chat.GetMessages(), m => m.filter == ChatFilter.tabPrivate && m.fromString == "Wingman" && m.text == "well played");
        window.SendChat("/r thanks");
        Assert.NotNull(TestGame.ReceivedRpc("SendPrivateMessage", r => "Wingman".Equals(r.args[0]) && "thanks".Equals(r.args[1])));

        TestGame.Game.SendRPC(TestGame.UserViewID, "ReceiveSystemMessage", SystemMessageType.Group, TextID.ChatBoxGroupNotInGroup, "Wingman", new SystemMessage(new object[] { "Wingman" }));
        Assert.True(EngineHost.RunUntil(() => chat.GetMessages().Any(m => m.filter == ChatFilter.tabSystem && m.fromString == "Wingman" && m.sysMsgType == SystemMessageType.Group), 5));

        // A group line from another member is drawn by the window, in the leader's format when the leader sent it.
        FieldInfo texts = typeof(TextManager).GetField("textDB", BindingFlags.Static | BindingFlags.NonPublic);
        object savedTexts = texts.GetValue(null);
        texts.SetValue(null, new[] { TextID.ChatBoxGroupLeaderMessage, TextID.ChatBoxGroupMessage }
            .ToDictionary(id => id, id => new List<TextEntry> { new TextEntry(id, default(TextSectionID), id == TextID.ChatBoxGroupMessage ? "{0}: {1}" : "{0} (leader): {1}", null) }));
        TestGame.SyncCharacter(c => c.groupInfo = TestGame.Group("Ironhide", "Player", "Scout"));
        TestGame.Game.SendRPC(TestGame.UserViewID, "ReceiveGroupMessage", "Ironhide", "flank left");
        TestGame.Game.SendRPC(TestGame.UserViewID, "ReceiveGroupMessage", "Scout", "on it");
        Func<string, string> drawn = from => chat.GetMessages().FirstOrDefault(m => m.fromString == from && m.gameObject != null)?.gameObject.GetComponent<UILabel>().text;
        bool shown = EngineHost.RunUntil(() => drawn("Scout") != null, 5);
        texts.SetValue(null, savedTexts);
        TestGame.SyncCharacter(c => c.groupInfo = new GroupInfo());
        Assert.True(shown);
        Assert.Equal("[c8c8c8]Ironhide (leader): flank left", drawn("Ironhide"));
        Assert.Equal("[c8c8c8]Scout: on it", drawn("Scout"));

        chat.GetMessages().RemoveAll(m => new[] { "Wingman", "Ironhide", "Scout" }.Contains(m.fromString) || m.targetString == "Wingman");
        chat.chatUIData = saved;
        foreach (GameObject made in new[] { root, tabs.tabList, tabs.privateFrame, tabs.helpTextPrivate, tabs.tabPrefab, window.messagePrefab }) UnityEngine.Object.Destroy(made);
    }
}

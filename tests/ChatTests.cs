using System;
using System.Linq;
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
        RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser = client;

        Chat chat = RegistrySingleton<Chat>.instance;
        TUUIChat window = new GameObject("chat window").AddComponent<TUUIChat>();
        window.chatComponent = chat;

        // A private line: when sent, it is also written into the chat as the player's own line.
        window.SendChat("/w friend hello there");

        string[] lines = chat.GetMessages().Select(m => m.text).ToArray();
        Assert.Contains("You are muted for 30 more minutes.", lines);
        Assert.DoesNotContain(lines, l => l.Contains("hello there"));
        RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser = null;
        UnityEngine.Object.Destroy(user);
        UnityEngine.Object.Destroy(window.gameObject);
    }
}

using System.Reflection;
using UnityEngine;
using Xunit;

public class ChallengeTests
{
    // A challenge sent to another player reaches the game server as the invite (from the player, to the name given).
    [Fact]
    public void SentChallengeReachesTheServerWithTheInvite()
    {
        NetworkUserClient user = TestGame.User;
        ClientChallengeComponent challenges = user.GetComponent<ClientChallengeComponent>();
        challenges.displayNameProvider = user.GetComponent<DisplayNameProviderClient>();   // as the prefab links it
        string sender = challenges.displayNameProvider.displayName.DisplayNamePlain;
        try
        {
            challenges.SendChallengeInvite("Rival", result => { });
            GameServer.ReceivedRpc sent = TestGame.ReceivedRpc("SendChallenge");
            Assert.NotNull(sent);
            ChallengeInvite invite = Assert.IsType<ChallengeInvite>(sent.args[0]);
            Assert.Equal(sender, invite.senderDisplayName);
            Assert.Equal("rival", invite.receiverDisplayName);   // the name normalised
            Assert.Equal("Rival", sent.args[1]);
        }
        finally
        {
            TestGame.Game.SendRPC(TestGame.UserViewID, "SenderCancelChallengeOnClient");   // the server ends it
            FieldInfo outgoing = typeof(ClientChallengeComponent).GetField("outgoingChallengeInvite", BindingFlags.Instance | BindingFlags.NonPublic);
            EngineHost.RunUntil(() => outgoing.GetValue(challenges) == null, 5);
            challenges.displayNameProvider = null;
        }
    }
}

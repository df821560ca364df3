using PropertySystem;
using Xunit;

public class PropertySystemTests
{
    // The server writes the account's owner-synced properties (what NetworkUserClientState.SyncAccount
    // receives); read into a fresh account they give the same values, and a property that is only
    // saved (saveSequenceNumber) is not sent.
    [Fact]
    public void AnAccountSentToItsOwnerIsReadBackWithTheSameValues()
    {
        var sent = new AccountData();
        sent.saveSequenceNumber = 5;
        sent.m_Options.musicVolumeMute = true;
        sent.m_Options.m_CameraSensitivity = 200;
        sent.m_Options.m_UnhideChatWindowState = 7;
        sent.founderLevel = FounderLevel.GOLD;
        var stream = new uLink.BitStream(false);
        PropertySerializer.Serialize(sent, stream, null, null, true);

        var received = new AccountData();
        PropertySerializer.Deserialize(new uLink.BitStream(stream.GetDataByteArray(), false), received);

        Assert.True(received.m_Options.musicVolumeMute);
        Assert.Equal(200, received.m_Options.m_CameraSensitivity);
        Assert.Equal(7, received.m_Options.m_UnhideChatWindowState);
        Assert.Equal(FounderLevel.GOLD, received.founderLevel);
        Assert.Equal(0, received.saveSequenceNumber);
    }

    // The character's bots sent to their owner: the first bot changed only in values that are saved, not sent, the
    // second in its boosted level; the owner reads the second bot's level back.
    [Fact]
    public void ABotChangedOnlyInSavedValuesDoesNotSpoilTheNextBotSentToTheOwner()
    {
        var sent = new CharacterData();
        sent.CharacterProgressionInfo = new Game.Progression.SaveData.SaveDataProgression();
        sent.CharacterProgressionInfo.BotProgressionInfo = new[]
        {
            new Game.Progression.SaveData.SaveDataProgressionInfo { CollectionStatPointInfo = new[] { new Game.Progression.SaveData.SaveDataCollectionStatPointInfo { AvailableStatPoints = 4 } } },
            new Game.Progression.SaveData.SaveDataProgressionInfo { BoostedLevel = 7 },
        };
        var stream = new uLink.BitStream(false);
        PropertySerializer.Serialize(sent, stream, null, null, true);

        var received = new CharacterData();
        PropertySerializer.Deserialize(new uLink.BitStream(stream.GetDataByteArray(), false), received);

        Assert.Equal(2, received.CharacterProgressionInfo.BotProgressionInfo.Length);
        Assert.Equal(7, received.CharacterProgressionInfo.BotProgressionInfo[1].BoostedLevel);
    }
}

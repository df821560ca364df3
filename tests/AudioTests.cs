using Xunit;

public class AudioTests
{
    // A legacy NPC event ("NPCs/...[ActiveNPC]...") posted with no object, as AudioManager's PostEvent with a
    // parameter object posts it: the tag cannot be resolved, so the name comes back empty as for the other tags.
    [Fact]
    public void LegacyNpcEventWithoutAnObjectResolvesToNothing()
    {
        Assert.Equal(string.Empty, AudioEventTags.GetEventNameWithTagsReplaced("NPCs/[ActiveNPC]/Hurt", null));
    }
}

using System.IO;
using UnityEngine;
using Xunit;

public class ModKeyTests
{
    // The spot key (set in tfu_mod.ini) writes the map, the player's position and facing to the mod's log.
    [Fact]
    public void SpotKeyLogsThePlayersPositionOnTheMap()
    {
        Assert.NotNull(TestGame.Folder);
        GameObject bot = new GameObject("bot");
        bot.transform.position = new Vector3(12.5f, 3f, -40f);
        bot.transform.eulerAngles = new Vector3(0f, 90f, 0f);
        typeof(PlayerControlClient).GetProperty("localPlayer").SetValue(null, bot);
        TestGame.Setting("CoordsLogKey", "F11");   // F8, its default, also closes the client's waiting screen
        try
        {
            EngineHost.PressKey(KeyCode.F11);
            EngineHost.Frame();
            EngineHost.ReleaseKey(KeyCode.F11);
            EngineHost.Frame();
            Assert.Contains("SPOT " + Application.loadedLevelName + ": position 12.50,3.00,-40.00  facing 90", TestGame.Read("tfu_client.log"));
        }
        finally
        {
            typeof(PlayerControlClient).GetProperty("localPlayer").SetValue(null, null);
            TestGame.Setting("CoordsLogKey", "F8");
            Object.Destroy(bot);
        }
    }
}

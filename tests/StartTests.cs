/*
 * Checks that the one-time boot behind TestGame.Folder wrote the mod settings, logged the
 * client-mode start and loaded Patcher.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void BootingTheLoaderStartsTheModInItsGameFolder()
    {
        Assert.Contains("ServerAddress", TestGame.Read("tfu_mod.ini"));
        Assert.Contains("=== TFUMod loaded (client mode", TestGame.Read("tfu_client.log"));
        Assert.Contains("Patcher", UnityEngine.EngineHost.LoadedLevels);
    }
}

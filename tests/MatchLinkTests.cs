using UnityEngine;
using Xunit;

public class MatchLinkTests
{
    // Match link (ClientLink): the mod's once-a-second check puts it on the local player's bot, it reports the bot's
    // ability modules and the match objects' view ids to the server, and the server's TFUReadyUp and TFUFly take
    // effect (flying holds the bot's height through its Locomotion).
    [Fact]
    public void MatchLinkReportsTheBotAndTakesTheServersFlags()
    {
        Assert.NotNull(TestGame.User);
        float attachedBefore = TFUMod.ClientLink.AttachedAt;
        // The bot's data asset: slot 0 holds module 4101, slot 1 is empty.
        GameObject assets = new GameObject("BotAssets");
        assets.SetActive(false);
        ModuleData module = TestGame.Child(assets, "Module").AddComponent<ModuleData>();
        module.m_uid = 4101;
        EquipmentData equipment = TestGame.Child(assets, "Equipment").AddComponent<EquipmentData>();
        equipment.module = module;
        BotData botData = TestGame.Child(assets, "BotData").AddComponent<BotData>();
        botData.m_EquipmentData = new[] { equipment, null };
        // A match object of the map (a scene view).
        GameObject match = new GameObject("GameModeManager");
        match.AddComponent<uLink.NetworkView>().viewID = new uLink.NetworkViewID(711);
        match.AddComponent<GameModeManagerClient>();

        // The local player's bot as the server instantiates it; its PlayerControlClient's Start needs the whole rig
        // (camera, vehicle, animation), so the test sets what that Start sets for this job: the local player.
        GameObject bot = TestGame.LocalBot("LocalBot", 712, botData);
        Locomotion locomotion = bot.AddComponent<Locomotion>();
        bot.SetActive(true);
        try
        {
            Assert.True(EngineHost.RunUntil(() => bot.GetComponent<TFUMod.ClientLink>() != null, 5));
            Assert.Equal("4101,0", TestGame.ReceivedRpc("TFUEquipmentModules", r => r.viewID == 712)?.args[0]);
            Assert.Equal("GameModeManagerClient=711", TestGame.ReceivedRpc("TFUSceneViews", r => r.viewID == 712)?.args[0]);
            Assert.NotNull(TestGame.ReceivedRpc("TFUClock", r => r.viewID == 712));

            TestGame.Game.SendRPC(712, "TFUReadyUp", true);
            TestGame.Game.SendRPC(712, "TFUFly", true);
            Assert.True(EngineHost.RunUntil(() => TFUMod.ClientLink.ServerReadyUp && TFUMod.ClientLink.Flying, 5));
            EngineHost.Frame();
            bot.transform.position += Vector3.down * 0.5f;   // sinking half a unit below the held height
            EngineHost.Frame();
            Assert.Equal(4f, locomotion.m_YVelocity, 3);
        }
        finally
        {
            TFUMod.ClientLink.ServerReadyUp = TFUMod.ClientLink.Flying = false;
            TFUMod.ClientLink.AttachedAt = attachedBefore;
            foreach (Object made in new Object[] { bot, GameObject.Find("Camera Target"), match, assets })
                Object.Destroy(made);
            EngineHost.Frame();
        }
    }
}

using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ModToolsTests
{
    // Mod tools on a map (ClientTools.Create's components): the garage spots the ini gives for the loaded map, the
    // map's spawn barriers opened (exit trigger, force field, old shield wall), and a bot falling through the world
    // put back on the map's player spawn point.
    [Fact]
    public void OnANewMapTheModReadsItsGarageSpotsOpensItsBarriersAndRescuesAFallingBot()
    {
        Assert.NotNull(TestGame.User);
        string home = Application.loadedLevelName, before = TFUMod.Config.Get("GarageSpots", "");
        TestGame.Setting("GarageSpots", "TFUTestMap:500,0,500;" + home + ":1,2,3");
        Application.LoadLevel("TFUTestMap");   // as the map's bundle would
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "TFUTestMap", 5));
        // The map's objects: its game mode manager, a spawn area with its exit trigger, force field and an old wall.
        new GameObject("GameModeManager").AddComponent<GameModeManagerClient>();
        GameObject area = new GameObject("SpawnArea");
        GameObject exit = TestGame.Child(area, "SpawnAreaExit");
        exit.AddComponent<BoxCollider>();
        SpawnAreaExitTrigger trigger = exit.AddComponent<SpawnAreaExitTrigger>();
        BoxCollider field = TestGame.Child(area, "ForceField").AddComponent<BoxCollider>();
        BoxCollider wall = TestGame.Child(area, "SpawnAreaShieldProjector").AddComponent<BoxCollider>();
        trigger.m_ForceFields = new[] { field };
        TestGame.Child(area, "PlayerSpawnPoint").AddComponent<PlayerSpawnPoint>().transform.position = new Vector3(40, 10, 40);
        GameObject bot = null;
        float attachedBefore = TFUMod.ClientLink.AttachedAt;
        try
        {
            Assert.True(EngineHost.RunUntil(() => !trigger.enabled && !field.enabled && !wall.enabled, 15));

            // The local player's bot (see MatchLinkTests), falling at 10 m/s with nothing under it.
            bot = TestGame.LocalBot("LocalBot", 721);
            bot.transform.position = new Vector3(0, 100, 0);
            bot.SetActive(true);
            Assert.True(EngineHost.RunUntil(() =>
            {
                if (bot.transform.position.x != 0) return true;
                bot.transform.position += Vector3.down * 10f * Time.deltaTime;
                return false;
            }, 6));
            Assert.Equal(new Vector3(40, 11, 40), bot.transform.position);

            Func<string> spots = () => TestGame.Read("tfu_client.log").Split('\n').LastOrDefault(l => l.Contains("Garage spots in TFUTestMap"));
            Assert.True(EngineHost.RunUntil(() => spots() != null, 5));
            Assert.EndsWith("(press F there): (500.0, 0.0, 500.0)", spots().TrimEnd());
        }
        finally
        {
            TFUMod.ClientLink.AttachedAt = attachedBefore;
            UnityEngine.Object.Destroy(bot);
            TestGame.Setting("GarageSpots", before);
            Application.LoadLevel(home);
            EngineHost.RunUntil(() => Application.loadedLevelName == home, 5);
        }
    }

    // Mod tools, disabled screens: opening a screen listed in DisabledScreens shows the mod's notice instead.
    [Fact]
    public void ADisabledScreenShowsTheNoticeInsteadOfOpening()
    {
        Assert.NotNull(TestGame.User);
        string before = TFUMod.Config.Get("DisabledScreens", "");
        TestGame.Setting("DisabledScreens", "UILaboratory, uishop");
        // The NGUI screens' root as the client scene holds it.
        GameObject ui = new GameObject("TUUIRoot");
        ui.SetActive(false);
        TestGame.Child(TestGame.Child(ui, "Camera"), "RootForAllLayers");
        TUUIRoot root = ui.AddComponent<TUUIRoot>();
        ui.SetActive(true);
        try
        {
            EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIShop", TUUILayer.Menu3), true);
            Assert.False(root.IsSceneOpened("UIShop", true));
            GameObject notice = GameObject.Find("TFUNotice");
            Assert.True(notice != null && notice.GetComponent<TFUMod.NoticePanel>().enabled);
            Assert.Equal("The Store isn't available on this server yet.", typeof(TFUMod.NoticePanel)
                .GetField("body", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(notice.GetComponent<TFUMod.NoticePanel>()));
            notice.GetComponent<TFUMod.NoticePanel>().enabled = false;
        }
        finally
        {
            TestGame.Setting("DisabledScreens", before);
            // The root stays for the session in the game; here it goes, with the sign-in listener it left.
            FieldInfo ready = typeof(NetworkUserSingleton).GetField("OnNetworkUserReady", BindingFlags.Static | BindingFlags.NonPublic);
            Delegate listeners = (Delegate)ready.GetValue(null);
            foreach (Delegate d in listeners?.GetInvocationList() ?? new Delegate[0])
                if (d.Target == root) listeners = Delegate.Remove(listeners, d);
            ready.SetValue(null, listeners);
            UnityEngine.Object.Destroy(ui);
            EngineHost.Frame();
        }
    }
}

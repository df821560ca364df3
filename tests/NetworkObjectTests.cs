using UnityEngine;
using Xunit;

// Network child objects spawned under a network object (NetworkChildObjectInstantiator, NetworkUserConfigurator),
// their prefabs handed in as the build's resources.
public class NetworkObjectTests
{
    private static GameObject Prefab(string name)
    {
        GameObject prefab = new GameObject(name);
        prefab.AddComponent<uLink.NetworkView>();
        EngineHost.Assets[name] = prefab;
        return prefab;
    }

    // An entry with a creator and an owner prefab but no proxy prefab spawns its child, as the entry's check allows.
    [Fact]
    public void AChildWithNoProxyPrefabIsInstantiated()
    {
        Assert.NotNull(TestGame.Folder);
        GameObject creator = Prefab("Turret@Creator");
        GameObject owner = new GameObject("Turret@Owner");
        GameObject parent = new GameObject("turret-parent");
        parent.AddComponent<uLink.NetworkView>()._manualViewID = 30;
        NetworkChildObjectInstantiator instantiator = parent.AddComponent<NetworkChildObjectInstantiator>();
        instantiator.networkObjects = new[] { new NetworkChildObjectInstantiator.NetworkObject { creatorPrefab = creator, ownerPrefab = owner } };
        try
        {
            EngineHost.Frame();
            Assert.NotNull(GameObject.Find("Turret@Creator(Clone)"));
        }
        finally
        {
            EngineHost.Assets.Remove("Turret@Creator");
            Object.Destroy(GameObject.Find("Turret@Creator(Clone)"));
            Object.Destroy(creator);
            Object.Destroy(owner);
            Object.Destroy(parent);
            EngineHost.Frame();
        }
    }

    // Each prefab the configurator lists is spawned on the player and nested under it; a later one does not clear an earlier one.
    [Fact]
    public void EveryConfiguredPlayerPrefabStaysOnThePlayer()
    {
        Assert.NotNull(TestGame.Folder);
        string[] names = { "Radar", "Shield" };
        foreach (string name in names)
        {
            Prefab(name + "@Creator").AddComponent<NestedNetworkObject>().parentName = "";
        }
        GameObject player = new GameObject("configured-player");
        player.AddComponent<uLink.NetworkView>()._manualViewID = 31;
        GameObject configuratorObject = new GameObject("configurator");
        NetworkUserConfigurator configurator = configuratorObject.AddComponent<NetworkUserConfigurator>();
        configurator.playerPrefabs = System.Array.ConvertAll(names, name => new NetworkUserConfigurator.NetworkPrefab { prefabName = name, instantiateType = NetworkUserConfigurator.NetworkInstantiateType.NO_PROXY });
        try
        {
            configurator.ConfigureUser(uLink.NetworkPlayer.unassigned, player);
            EngineHost.Frame();
            Assert.NotNull(player.transform.Find("Radar@Creator(Clone)"));
            Assert.NotNull(player.transform.Find("Shield@Creator(Clone)"));
        }
        finally
        {
            foreach (string name in names)
            {
                Object.Destroy(EngineHost.Assets[name + "@Creator"]);
                EngineHost.Assets.Remove(name + "@Creator");
            }
            Object.Destroy(player);
            Object.Destroy(configuratorObject);
            EngineHost.Frame();
        }
    }
}

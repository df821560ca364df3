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
}

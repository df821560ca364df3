using UnityEngine;
using Xunit;

public class MiningHudTests
{
    // The mining HUD: a deployed probe (MiningProbeHUDComponent announces itself on Start) gets a
    // progress bar in TUUIMiningHudPanel, and the probe's removal (its OnDestroy) takes the bar away.
    [Fact]
    public void ADeployedProbeGetsABarAndLosesItWhenRemoved()
    {
        Assert.NotNull(TestGame.Folder);
        GameObject barPrefab = new GameObject("mining bar");
        barPrefab.AddComponent<SimpleProgressBar>();
        barPrefab.SetActive(false);
        TUUIMiningHudPanel panel = new GameObject("mining panel").AddComponent<TUUIMiningHudPanel>();
        panel.miningHudPrefab = barPrefab;
        EngineHost.Frame();

        GameObject probe = new GameObject("probe");
        probe.transform.position = new Vector3(10, 2, 30);
        MiningProbeHUDComponent probeHud = probe.AddComponent<MiningProbeHUDComponent>();
        EngineHost.Frame();

        SimpleProgressBar bar = panel.GetComponentInChildren<SimpleProgressBar>(true);
        Assert.NotNull(bar);
        Assert.Same(bar, probeHud.progressBar);
        Assert.Equal(new Vector3(10, 3, 30), bar.transform.position);

        Object.Destroy(probe);
        EngineHost.Frame();
        EngineHost.Frame();
        Assert.Null(panel.GetComponentInChildren<SimpleProgressBar>(true));

        Object.Destroy(panel.gameObject);
        Object.Destroy(barPrefab);
        EngineHost.Frame();
    }
}

using System.Linq;
using UnityEngine;
using Xunit;

public class TimelineTests
{
    // A timeline plays a short zombie effect and a long effect together, its speed set as a weapon's charge effect
    // sets it: when the zombie's time ends its own particles stop and it is removed once they have died, while the
    // long effect's particles play on until its own time ends.
    [Fact]
    public void ZombieEffectEndingLeavesTheOtherEffectPlaying()
    {
        GameObject shortFx = new GameObject("ShortFx"), longFx = new GameObject("LongFx");
        shortFx.AddComponent<ParticleSystem>();
        longFx.AddComponent<ParticleSystem>();
        GameObject host = new GameObject("Timeline");
        host.SetActive(false);
        Timeline timeline = host.AddComponent<Timeline>();
        timeline.commands.Add(new TimelineData.CommandData { start = 0, duration = 0.1f, prefab = shortFx, zombie = true });
        timeline.commands.Add(new TimelineData.CommandData { start = 0, duration = 60, prefab = longFx });
        host.SetActive(true);
        Assert.True(EngineHost.RunUntil(() => host.GetComponentsInChildren<ParticleSystem>().Length == 2, 5));
        ParticleSystem[] spawned = host.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem p in spawned) p.Play();
        timeline.SetPlaybackSpeed(1f);
        ParticleSystem zombie = spawned.Single(p => p.name.StartsWith("ShortFx")), other = spawned.Single(p => p.name.StartsWith("LongFx"));
        Assert.True(EngineHost.RunUntil(() => zombie == null, 5));
        Assert.True(other.isPlaying);
        foreach (GameObject made in new[] { host, shortFx, longFx })
            Object.Destroy(made);
        EngineHost.Frame();
    }
}

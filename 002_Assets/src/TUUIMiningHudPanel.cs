/*
 * Owns the list of probe-to-HUD pairs and listens for probe deployed and removed events for the
 * panel's lifetime. Both handlers are removed again when the panel is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class TUUIMiningHudPanel : MonoBehaviour
{
    public GameObject miningHudPrefab;

    /// <summary>
    /// Each key is a probe object and each value is the HUD instantiated for it; lookups scan the
    /// list for the key.
    /// </summary>
    private readonly List<KeyValuePair<GameObject, GameObject>> miningHuds =
        new List<KeyValuePair<GameObject, GameObject>>();

    private void Start()
    {
        EventDispatcher.instance.AddEventListener<MiningProbeDeployedEvent>(
            this,
            this.InstantiateMiningHUD);

        EventDispatcher.instance.AddEventListener<MiningProbeRemovedEvent>(
            this,
            this.RemoveMiningHUD);
    }

    private void OnDestroy()
    {
        EventDispatcher.instance.RemoveEventListener<MiningProbeDeployedEvent>(
            this.InstantiateMiningHUD);

        EventDispatcher.instance.RemoveEventListener<MiningProbeRemovedEvent>(
            this.RemoveMiningHUD);
    }
}

using System.Collections.Generic;
using UnityEngine;

public partial class TUUIMiningHudPanel : MonoBehaviour
{
    public GameObject miningHudPrefab;

    /// <summary>
    /// Each pair maps a probe object to its HUD object.
    /// </summary>
    private readonly List<KeyValuePair<GameObject, GameObject>> miningHuds =
        new List<KeyValuePair<GameObject, GameObject>>();

    private void Start()
    {
        ClientMain.instance.AddEventListener<MiningProbeDeployedEvent>(
            listener: this,
            eventHandler: this.InstantiateMiningHUD);

        ClientMain.instance.AddEventListener<MiningProbeRemovedEvent>(
            listener: this,
            eventHandler: this.RemoveMiningHUD);
    }

    private void OnDestroy()
    {
        ClientMain.instance.RemoveEventListener<MiningProbeDeployedEvent>(
            eventHandler: this.InstantiateMiningHUD);

        ClientMain.instance.RemoveEventListener<MiningProbeRemovedEvent>(
            eventHandler: this.RemoveMiningHUD);
    }
}

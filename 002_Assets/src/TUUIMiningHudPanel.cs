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
            this,
            this.InstantiateMiningHUD);

        ClientMain.instance.AddEventListener<MiningProbeRemovedEvent>(
            this,
            this.RemoveMiningHUD);
    }

    private void OnDestroy()
    {
        ClientMain.instance.RemoveEventListener<MiningProbeDeployedEvent>(
            this.InstantiateMiningHUD);

        ClientMain.instance.RemoveEventListener<MiningProbeRemovedEvent>(
            this.RemoveMiningHUD);
    }
}

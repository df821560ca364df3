/*
 * Creates a progress HUD for each deployed mining probe and destroys it when that probe is
 * removed, tracking each probe and its HUD as a pair in the panel's list.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class TUUIMiningHudPanel
{
    private void InstantiateMiningHUD(MiningProbeDeployedEvent deployedEvent)
    {
        var probe = deployedEvent.probe;
        var probeTransform = probe.transform;

        var miningHud = this.gameObject.AddChild(this.miningHudPrefab);
        this.miningHuds.Add(
            new KeyValuePair<GameObject, GameObject>(
                probe,
                miningHud));

        var miningHudTransform = miningHud.transform;

        // Places the HUD one unit above the probe at eight times scale. The probe's HUD component
        // then gets the new progress bar to drive.
        miningHudTransform.position = new Vector3(
            probeTransform.position.x,
            probeTransform.position.y + 1,
            probeTransform.position.z);
        miningHudTransform.localScale = new Vector3(8, 8, 8);

        var miningProbeComponent = probe.GetComponent<MiningProbeHUDComponent>();
        miningProbeComponent.progressBar = miningHud.GetComponent<SimpleProgressBar>();
    }

    private void RemoveMiningHUD(MiningProbeRemovedEvent removedEvent)
    {
        var miningEvent = removedEvent;
        var miningHud = this.miningHuds.Find(
            entry => entry.Key == miningEvent.probe);

        // Find returns a default pair with a null key when nothing matches, so a key other than
        // the probe means there is nothing to remove.
        if (miningHud.Key!= miningEvent.probe)
        {
            return;
        }

        Destroy(miningHud.Value);
        this.miningHuds.Remove(miningHud);
    }
}

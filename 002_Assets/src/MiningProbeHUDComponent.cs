/*
 * Announces a probe's lifetime through EventDispatcher and forwards progress values to a progress
 * bar. Start dispatches a deployed event, and OnExpire dispatches a removed event and sets
 * expired, so OnDestroy sends the removal only if OnExpire has not already run.
 */
using UnityEngine;

public class MiningProbeHUDComponent : MonoBehaviour
{
    public SimpleProgressBar progressBar;
    private bool expired = false;

    // Start is called before the first frame update
    void Start()
    {
        MiningProbeDeployedEvent evt = new MiningProbeDeployedEvent();
        evt.probe = this.gameObject;
        EventDispatcher.instance.DispatchEvent(evt);
    }

    private void OnExpire()
    {
        expired = true;
		MiningProbeRemovedEvent  evt = new MiningProbeRemovedEvent();
		evt.probe = this.gameObject;
        EventDispatcher.instance.DispatchEvent(evt);
	}

	private void OnDestroy()
    {
		if(!expired) this.OnExpire();
	}

    public void SetMaximum(float val)
    {
        // Both setters ignore the call when no progress bar is assigned.
        if(progressBar)
        {
            progressBar.valueMaximum = val;
        }
    }

    public void SetCurrent(float val)
    {
        if(progressBar)
        {
            progressBar.valueCurrent = val;
        }
    }


}

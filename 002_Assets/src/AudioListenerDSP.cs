/*
 * A Fabric component that keeps the AudioListener on its GameObject at the main camera's position
 * and rotation every frame. It stays active inside Fabric's update loop and keeps a list of DSP
 * components attached to that listener.
 */
using System;
using System.Collections.Generic;
using Fabric;
using UnityEngine;

public class AudioListenerDSP : FabricComponent
{
	public AudioListener listener
	{
		get
		{
		    // This looks the component up again on every access.
		    return GetComponent<AudioListener>();
		}
	}
	
	protected override void OnInitialise(bool wasInstanced = false)
    {
        base.OnInitialise(wasInstanced);
    }
	
    public override bool UpdateInternal(FabricManager manager)
    {
        base.UpdateInternal(manager);
        // The component always reports itself active, which keeps Fabric updating it.
        _isComponentActive = true;
        return _isComponentActive;
    }
	
	private void Start()
	{
		AudioListener audioListener = this.listener;
		if (audioListener != null)
		{
			// Disabling and then re-enabling the listener at start re-registers it with Unity's
			// audio system.
			audioListener.enabled = false;
			audioListener.enabled = true;
		}
	}
	
	private void LateUpdate()
	{
		if (!IsComponentActive())
		{
			SetComponentActive(true);
		}
		AudioListener audioListener = listener;
		if (audioListener != null && Camera.main != null)
		{
			Transform transform = Camera.main.transform;
			Transform transform2 = audioListener.transform;
			transform2.position = transform.position;
			transform2.rotation = transform.rotation;
			// The camera's own listener is disabled every frame, so only this component's listener
			// stays in use.
			if (Camera.main.GetComponent<AudioListener>() != null)
			{
				Camera.main.GetComponent<AudioListener>().enabled = false;
			}
		}
	}
	
	internal void AddDSPComponent(DSPComponent inInstance)
	{
		if (this._listenerDSPComponents == null)
		{
			this._listenerDSPComponents = new List<DSPComponent>();
		}
		this._listenerDSPComponents.Add(inInstance);
	}
	private void RemoveDSPInstances()
	{
		if (this._listenerDSPComponents != null && this._listenerDSPComponents.Count > 0)
		{
			for (int i = 0; i < this._listenerDSPComponents.Count; i++)
			{
				DSPComponent dspcomponent = this._listenerDSPComponents[i];
				// Each DSP instance is found by its Name as a component type on the listener's
				// GameObject, removed, and then destroyed.
				Component component = this.listener.gameObject.GetComponent(dspcomponent.Name);
				if (component != null)
				{
					dspcomponent.RemoveDSPInstance(component);
				}
				UnityEngine.Object.Destroy(component);
			}
		}
	}
	
	private List<DSPComponent> _listenerDSPComponents;
}

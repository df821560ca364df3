/*
 * The SetComponentsDisabled RPC walks Components and switches off each entry that is a Behaviour,
 * Renderer or Collider. Any other component type, or a null entry, falls through all three casts
 * unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeactivateComponentTrigger : BaseTrigger
{
	public List<Component> Components = new List<Component>();
	
	void SetComponentEnabled(Component component, bool enabled)
	{
		var behaviour = component as Behaviour;
		if (behaviour)
		{
			behaviour.enabled = enabled;
			return;
		}

		var renderer = component as Renderer;
		if (renderer)
		{
			renderer.enabled = enabled;
			return;
		}
		
		var collider = component as Collider;
		if (collider)
		{
			collider.enabled = enabled;
			return;
		}
	}

	[RPC]
	void SetComponentsDisabled()
	{
		foreach (var component in Components)
		{
			SetComponentEnabled(component, false);
		}
	}
}

using System.Collections.Generic;
using WelreLia;
using UnityEngine;

/// <summary>
/// Enables a list of components that they on the same game object as this component.  On use RPC calls are used to
/// enable the list of components.
/// </summary>
public class ActivateComponentTrigger : BaseTrigger
{
    public List<Component> Components = new List<Component>();

    /// <summary>
    /// Handles Behaviour, Renderer and Collider in that order; any other component type is left
    /// unchanged.
    /// </summary>
    private void SetComponentEnabled(Component component, bool enabled)
    {
        Behaviour behavior = component as Behaviour;
        if (behavior)
        {
            behavior.enabled = enabled;
            return;
        }

        Renderer rend = component as Renderer;
        if (rend)
        {
            rend.enabled = enabled;
            return;
        }

        Collider col = component as Collider;
        if (col)
        {
            col.enabled = enabled;
            return;
        }
    }

    /// <summary>
    /// This only enables components and never disables them.
    /// </summary>
    [RPC]
    void SetComponentsEnabled()
    {
        foreach (var c in Components)
        {
            SetComponentEnabled(c, true);
        }
    }
}

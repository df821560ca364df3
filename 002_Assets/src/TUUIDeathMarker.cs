/*
 * Shows the assets object while the proxy HUD instance's health is zero or below, and hides it
 * otherwise, switching only when that state changes.
 */
using UnityEngine;

public class TUUIDeathMarker : MonoBehaviour
{
    [HideInInspector]
    public TUUIProxyHUDInstance proxyHUDInstance;

    public GameObject assets;

    HealthComponent healthComponent;
    /// <summary>
    /// Starts true, so the first frame with positive health hides the assets.
    /// </summary>
    bool Activated = true;

    void Update()
    {
        if (!healthComponent)
        {
            healthComponent = proxyHUDInstance.GetHealthComponent();
        }


        if (healthComponent.Health <= 0f && !Activated)
        {
            assets.SetActive(true);
            Activated = true;
        }
        else if (healthComponent.Health > 0f && Activated)
        {
            assets.SetActive(false);
            Activated = false;
        }
    }
}

/*
 * Provides a network call that shows or hides the locator HUD, unless a LocatorHudTrigger on the
 * same object is present.
 */
using UnityEngine;
using uLink;

public class RaidActivatedComponent : uLink.MonoBehaviour
{
    private LocatorHUDComponent locatorHud;

    void Start()
    {
        locatorHud = GetComponent<LocatorHUDComponent>();
    }

    [RPC]
    private void SetRaidObjectActive(bool value)
    {
        if (locatorHud && !GetComponent<LocatorHudTrigger>())
        {
            locatorHud.isVisible = value;
        }
    }
}

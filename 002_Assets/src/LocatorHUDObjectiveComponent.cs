/*
 * Shows the linked locator while this object is enabled and hides it when the object is disabled.
 */
using UnityEngine;

public class LocatorHUDObjectiveComponent : MonoBehaviour
{
    public LocatorHUDComponent locatorHUDComponent;

    void OnEnable()
    {
        locatorHUDComponent.Show();
    }

    void OnDisable()
    {
        locatorHUDComponent.Hide();
    }
}

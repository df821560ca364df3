/*
 * Creates and destroys one marker per locator component and tracks them in the manager's list.
 * Adding rejects null or already-tracked components, instantiates the component's own prefab as a
 * child of the manager, and links the instance, the manager and the component to each other.
 * Removing looks the marker up by its component, destroys its game object and drops it from the
 * list; an unknown component is ignored.
 */
using UnityEngine;

public partial class TUUILocatorHUDManager
{
    private void AddLocatorHUDInstance(LocatorHUDAddedEvent addedEvent)
    {
        this.AddLocatorHUDInstance(addedEvent.locatorHUDComponent);
    }

    private void AddLocatorHUDInstance(LocatorHUDComponent locatorHUDComponent)
    {
        if (locatorHUDComponent == null)
        {
            Logging.Logger.Error(UILog.HUD, "_locatorHUDComponent argument is null");
            return;
        }

        // Find returns null when nothing matches, and Unity's bool conversion treats that as
        // false.
        var alreadyExists = this.locatorHUDInstances.Find(
            entry => entry.GetLocatorHUDComponent() == locatorHUDComponent);

        if (alreadyExists)
        {
            Logging.Logger.Info(UILog.HUD, $"A locator HUD already exists for {locatorHUDComponent}" +
                           " a new one will not be added");
            return;
        }

        var locatorHUDInstance = this.gameObject.AddChild(locatorHUDComponent.locatorHUDInstancePrefab);
        var instanceComponent = locatorHUDInstance.GetComponent<TUUILocatorHUDInstance>();

        this.locatorHUDInstances.Add(instanceComponent);
        // Setting the component here runs before the new instance's Start, so Initialise finds it
        // already assigned.
        instanceComponent.SetLocatorHUDComponent(locatorHUDComponent);
        instanceComponent.locatorHUDManager = this;
        locatorHUDComponent.SetLocatorInstance(instanceComponent);
    }

    private void RemoveLocatorHUDInstance(LocatorHUDRemovedEvent removedEvent)
    {
        var locatorHUDComponent = removedEvent.locatorHUDComponent;
        var locatorInstance = this.locatorHUDInstances.Find(
            entry => entry.GetLocatorHUDComponent() == locatorHUDComponent);

        if (!locatorInstance ||
            !locatorInstance.gameObject)
        {
            return;
        }

        // Destroy takes effect at the end of the frame, but the list entry is removed at once so
        // later lookups no longer find it.
        Destroy(locatorInstance.gameObject);
        this.locatorHUDInstances.Remove(locatorInstance);
    }
}

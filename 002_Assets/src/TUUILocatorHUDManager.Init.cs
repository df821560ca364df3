/*
 * On start, finds the UI camera among the parents when none is assigned and subscribes to the
 * locator added and removed events. It then creates markers for locator components already in the
 * scene that are enabled and whose assets have loaded.
 */
using UnityEngine;

public partial class TUUILocatorHUDManager
{
    private void Start()
    {
        if (!this.UICamera)
        {
            this.UICamera = this.gameObject.GetComponentInParents<UICamera>(true).camera;
        }

        // AddLocatorHUDInstance skips components that already have a marker, so a component
        // reached both by an event and by the scan below gets only one.
        EventDispatcher.instance.AddEventListener<LocatorHUDAddedEvent>(
            listener: this,
            eventHandler: this.AddLocatorHUDInstance);
        EventDispatcher.instance.AddEventListener<LocatorHUDRemovedEvent>(
            listener: this,
            eventHandler: this.RemoveLocatorHUDInstance);

        var locatorComponents = (
            LocatorHUDComponent[])FindObjectsOfType(typeof(LocatorHUDComponent));

        foreach (var locatorComponent in locatorComponents)
        {
            if (locatorComponent.enabled &&
                PrefabAssetStreamer.AssetsAreLoaded(
                    locatorComponent,
                    0))
            {
                this.AddLocatorHUDInstance(
                    locatorHUDComponent: locatorComponent);
            }
        }
    }
}

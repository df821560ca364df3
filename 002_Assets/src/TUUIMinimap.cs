/*
 * Keeps the minimap zoom label in step with zoom change events, subscribing on start and
 * unsubscribing on destroy.
 */
using Assets.Scripts.Game.Events.Systems;
using UnityEngine;

public class TUUIMinimap : MonoBehaviour
{
    public UILabel zoomLabel;

    private void Start()
    {
        EventDispatcher.instance.AddEventListener<MinimapZoomChangedEvent>(
            listener: this,
            eventHandler: this.ZoomLevelUpdate);
    }

    private void OnDestroy()
    {
        EventDispatcher.instance.RemoveEventListener<MinimapZoomChangedEvent>(
            eventHandler: this.ZoomLevelUpdate);
    }

    private void ZoomLevelUpdate(MinimapZoomChangedEvent zoomEvent)
    {
        var str = string.Empty;
        // Levels 0 to 4 map to 500m down to 100m in steps of 100m. Any other level leaves the
        // label empty.
        switch (zoomEvent.level)
        {
            case 0:
                str = "500m";
                break;
            case 1:
                str = "400m";
                break;
            case 2:
                str = "300m";
                break;
            case 3:
                str = "200m";
                break;
            case 4:
                str = "100m";
                break;
        }

        this.zoomLabel.text = str;
    }
}

// SKELETON
public class MinimapZoomChangedEvent
{
}

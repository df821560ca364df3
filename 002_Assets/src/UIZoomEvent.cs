// SKELETON
public class UIZoomEvent
{
}

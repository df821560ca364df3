// SKELETON
public class UIKOTHCapturePointInactiveEvent
{
}

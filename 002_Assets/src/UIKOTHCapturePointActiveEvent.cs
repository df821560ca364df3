// SKELETON
public class UIKOTHCapturePointActiveEvent
{
}

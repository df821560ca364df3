// SKELETON
public class UIShouldRenderCrosshairEvent
{
}

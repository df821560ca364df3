// SKELETON
public class UIShowLoadingWheelEvent
{
}

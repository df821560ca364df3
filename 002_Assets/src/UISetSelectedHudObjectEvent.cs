// SKELETON
public class UISetSelectedHudObjectEvent
{
}

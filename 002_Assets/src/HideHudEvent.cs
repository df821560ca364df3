// SKELETON
public class HideHudEvent
{
}

// SKELETON
public class ShowHudEvent
{
}

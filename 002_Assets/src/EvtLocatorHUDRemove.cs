// SKELETON
public class EvtLocatorHUDRemove
{
}

// SKELETON
public class LocatorHUDRemovedEvent
{
}

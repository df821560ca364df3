// SKELETON
public class LocatorHUDAddedEvent
{
}

// SKELETON
public class RefreshLocatorHUDElements
{
}

// SKELETON
public class EvtLocatorHUDAdd
{
}

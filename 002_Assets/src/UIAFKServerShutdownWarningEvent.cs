// SKELETON
public class UIAFKServerShutdownWarningEvent
{
}

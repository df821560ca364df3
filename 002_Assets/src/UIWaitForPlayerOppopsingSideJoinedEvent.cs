// SKELETON
public class UIWaitForPlayerOppopsingSideJoinedEvent
{
}

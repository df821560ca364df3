// SKELETON
public class UIMatchmakingJoinQueueEvent
{
}

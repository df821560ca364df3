// SKELETON
public class UIMatchmakingProgressCloseEvent
{
}

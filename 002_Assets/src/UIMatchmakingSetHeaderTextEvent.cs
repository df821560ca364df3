// SKELETON
public class UIMatchmakingSetHeaderTextEvent
{
}

// SKELETON
public class RespawnCompleteEvent
{
}

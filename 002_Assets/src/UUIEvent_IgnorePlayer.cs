// SKELETON
public class UUIEvent_IgnorePlayer
{
}

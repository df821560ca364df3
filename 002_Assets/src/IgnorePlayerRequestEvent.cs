// SKELETON
public class IgnorePlayerRequestEvent
{
}

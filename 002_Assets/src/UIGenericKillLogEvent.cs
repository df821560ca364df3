// SKELETON
public class UIGenericKillLogEvent
{
}

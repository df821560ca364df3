// SKELETON
public class ConsumableActivateEvent
{
}

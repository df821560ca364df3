// SKELETON
public class UnequipConsumableEvent
{
}

// SKELETON
public class UIConsumableActivationEvent
{
}

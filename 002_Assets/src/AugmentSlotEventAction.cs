// SKELETON
public class AugmentSlotEventAction
{
}

// SKELETON
public class UIAFKHangarConfirmationEvent
{
}

// SKELETON
public class UIAFKReturnToKeyboardEvent
{
}

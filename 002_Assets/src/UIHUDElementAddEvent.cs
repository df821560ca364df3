// SKELETON
public class UIHUDElementAddEvent
{
}

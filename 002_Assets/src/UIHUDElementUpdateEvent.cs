// SKELETON
public class UIHUDElementUpdateEvent
{
}

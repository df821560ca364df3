// SKELETON
public class UIFadeEvent
{
}

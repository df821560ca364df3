// SKELETON
public class HideToastEvent
{
}

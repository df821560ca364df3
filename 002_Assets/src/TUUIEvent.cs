// SKELETON
public class TUUIEvent
{
}

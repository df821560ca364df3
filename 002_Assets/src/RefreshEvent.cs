// SKELETON
public class RefreshEvent
{
}

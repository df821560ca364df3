// SKELETON
public class TUEventIds
{
}

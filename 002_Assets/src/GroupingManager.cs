// SKELETON
public class GroupingManager
{
}

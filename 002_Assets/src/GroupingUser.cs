// SKELETON
public class GroupingUser
{
}

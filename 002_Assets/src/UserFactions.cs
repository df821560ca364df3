// SKELETON
public class UserFactions
{
}

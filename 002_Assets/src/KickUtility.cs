// SKELETON
public class KickUtility
{
}

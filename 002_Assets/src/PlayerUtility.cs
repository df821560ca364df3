// SKELETON
public class PlayerUtility
{
}

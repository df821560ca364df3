// SKELETON
public class Target
{
}

// SKELETON
public class FactionManager
{
}

// SKELETON
public class NpcUtils
{
}

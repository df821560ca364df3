// SKELETON
public class GlobalTypes
{
}

// SKELETON
public class ItemRoot
{
}

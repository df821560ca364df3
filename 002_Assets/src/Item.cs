// SKELETON
public class Item
{
}

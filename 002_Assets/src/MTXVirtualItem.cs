// SKELETON
public class MTXVirtualItem
{
}

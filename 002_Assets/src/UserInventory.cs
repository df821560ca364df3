// SKELETON
public class UserInventory
{
}

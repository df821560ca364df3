// SKELETON
public class ClientItemInventory
{
}

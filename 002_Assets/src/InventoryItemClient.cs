// SKELETON
public class InventoryItemClient
{
}

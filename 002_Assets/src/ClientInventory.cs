// SKELETON
public class ClientInventory
{
}

// SKELETON
public class GameItemInventory
{
}

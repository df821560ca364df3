// SKELETON
public class HangarInventory
{
}

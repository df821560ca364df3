// SKELETON
public class ItemSku
{
}

// SKELETON
public class Sku
{
}

// SKELETON
public class SKU
{
}

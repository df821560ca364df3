// SKELETON
public class ShopPopupUtils
{
}

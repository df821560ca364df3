// SKELETON
public class UIPopupHelper
{
}

// SKELETON
public class TUUIHideToastPopupData
{
}

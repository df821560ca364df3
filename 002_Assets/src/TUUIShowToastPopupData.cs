// SKELETON
public class TUUIShowToastPopupData
{
}

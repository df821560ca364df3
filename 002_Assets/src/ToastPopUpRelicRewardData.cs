// SKELETON
public class ToastPopUpRelicRewardData
{
}

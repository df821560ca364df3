// SKELETON
public class ToastPopUpCancelEventData
{
}

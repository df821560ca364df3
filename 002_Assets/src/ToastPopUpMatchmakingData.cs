// SKELETON
public class ToastPopUpMatchmakingData
{
}

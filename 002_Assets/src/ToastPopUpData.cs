// SKELETON
public class ToastPopUpData
{
}

// SKELETON
public class TUUIEventHideToast
{
}

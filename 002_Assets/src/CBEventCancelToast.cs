// SKELETON
public class CBEventCancelToast
{
}

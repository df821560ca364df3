// SKELETON
public class CBEventToast
{
}

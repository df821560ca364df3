// SKELETON
public class ClearSystemToast
{
}

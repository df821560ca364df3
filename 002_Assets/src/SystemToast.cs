// SKELETON
public class SystemToast
{
}

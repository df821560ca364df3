// SKELETON
public class UIUtil
{
}

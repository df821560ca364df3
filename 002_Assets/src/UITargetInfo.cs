// SKELETON
public class UITargetInfo
{
}

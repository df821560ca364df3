// SKELETON
public class UiTargetInfo
{
}

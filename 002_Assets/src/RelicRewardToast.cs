// SKELETON
public class RelicRewardToast
{
}

// SKELETON
public class InitJoinQueue
{
}

// SKELETON
public class RaidManager
{
}

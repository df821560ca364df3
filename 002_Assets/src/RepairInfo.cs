// SKELETON
public class RepairInfo
{
}

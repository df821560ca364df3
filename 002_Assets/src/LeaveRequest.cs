// SKELETON
public class LeaveRequest
{
}

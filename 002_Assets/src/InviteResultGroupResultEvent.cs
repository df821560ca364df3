// SKELETON
public class InviteResultGroupResultEvent
{
}

// SKELETON
public class KickRequest
{
}

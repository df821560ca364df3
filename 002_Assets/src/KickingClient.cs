// SKELETON
public class KickingClient
{
}

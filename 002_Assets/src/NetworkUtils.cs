// SKELETON
public class NetworkUtils
{
}

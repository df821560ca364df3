// SKELETON
public class NetworkInstantiatorUtility
{
}

// SKELETON
public class ProxyHUDInitialise
{
}

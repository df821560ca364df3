// SKELETON
public class ClientProjectUtility
{
}

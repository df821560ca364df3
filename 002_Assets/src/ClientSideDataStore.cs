// SKELETON
public class ClientSideDataStore
{
}

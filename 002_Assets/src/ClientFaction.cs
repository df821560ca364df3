// SKELETON
public class ClientFaction
{
}

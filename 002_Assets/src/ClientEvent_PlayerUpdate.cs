// SKELETON
public class ClientEvent_PlayerUpdate
{
}

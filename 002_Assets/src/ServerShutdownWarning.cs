// SKELETON
public class ServerShutdownWarning
{
}

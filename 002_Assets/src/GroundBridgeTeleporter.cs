// SKELETON
public class GroundBridgeTeleporter
{
}

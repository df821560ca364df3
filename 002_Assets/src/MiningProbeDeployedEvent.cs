// SKELETON
public class MiningProbeDeployedEvent
{
}

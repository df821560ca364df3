// SKELETON
public class MiningProbeRemovedEvent
{
}

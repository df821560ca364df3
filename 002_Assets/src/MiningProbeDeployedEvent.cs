/// <summary>A mining probe was deployed.</summary>
public class MiningProbeDeployedEvent : Cueb
{
    public MiningProbe probe;
}

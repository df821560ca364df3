/// <summary>A mining probe was deployed; probe is its game object.</summary>
public class MiningProbeDeployedEvent : Cueb
{
    public UnityEngine.GameObject probe;
}

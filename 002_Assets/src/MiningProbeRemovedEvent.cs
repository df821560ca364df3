/// <summary>A mining probe went away; probe is its game object.</summary>
public class MiningProbeRemovedEvent : Cueb
{
    public UnityEngine.GameObject probe;
}

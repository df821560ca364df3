/// <summary>A mining probe went away.</summary>
public class MiningProbeRemovedEvent : Cueb
{
    public MiningProbe probe;
}

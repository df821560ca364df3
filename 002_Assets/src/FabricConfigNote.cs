/// <summary>An editor note on a field that is set up in the audio (Fabric) configuration.</summary>
[System.AttributeUsage(System.AttributeTargets.Field)]
public class FabricConfigNote : System.Attribute
{
    public readonly int note;

    public FabricConfigNote(int note)
    {
        this.note = note;
    }
}

/// <summary>The PvE waves objective's kill count changed.</summary>
public class UpdateWavesObjectiveMessage : TUUIEvent
{
    public int killCount;
}

/// <summary>The PvE mining objective's count changed.</summary>
public class UpdateMiningObjectiveMessage : Cueb
{
    public int current;
}

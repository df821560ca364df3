/// <summary>The objective the raid scorebar tracks changed.</summary>
public class GameAlertUpdateObjective : Cueb
{
    public int trackingObjective;
}

/// <summary>The objective the raid scorebar tracks changed.</summary>
public class GameAlertUpdateObjective : TUUIEvent
{
    public int trackingObjective;
}

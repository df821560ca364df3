/// <summary>The PvE mining objective ended.</summary>
public class StopMiningObjectiveMessage : TUUIEvent
{
}

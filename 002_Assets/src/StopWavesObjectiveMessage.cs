/// <summary>The PvE waves objective ended.</summary>
public class StopWavesObjectiveMessage : TUUIEvent
{
}

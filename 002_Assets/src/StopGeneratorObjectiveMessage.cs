/// <summary>The PvE generator objective ended.</summary>
public class StopGeneratorObjectiveMessage : TUUIEvent
{
}

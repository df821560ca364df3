/// <summary>The PvE boss objective ended.</summary>
public class StopBossObjectiveMessage : TUUIEvent
{
}
